-- Statistics module (006 SolraDex.Stat.Data, 020 SolraDex.Stat.Web; also read by 033 AcceptDb and 052's
-- DXA adapter): the Stat_* tables with the columns their code reads and writes, the per-catalog tables
-- the procedure Stat_Create_RptUserDataTbl_CID makes for each catalog (年度/表样分类) <cid>, and the
-- functions and procedures the code calls. uniqueidentifier columns are
-- UUID. A cell is (Tid template, RelRid area, RowId, ColId); a value is a whole number Val with V_Type
-- decimal places (GetValue gives Val / 10^V_Type). Shared cadre tables get the columns read here.

-- catalogs, groups (套表), templates (表样), periods (时期)
CREATE TABLE IF NOT EXISTS Stat_RptCatalog (
  Cid UUID NOT NULL PRIMARY KEY, SystemId INT NOT NULL DEFAULT 0, Name VARCHAR(200), Description VARCHAR(1000),
  RptStyle VARCHAR(50), StartTime DATETIME(3), EndTime DATETIME(3), OrderId INT NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS Stat_RptGroups (
  Gid UUID NOT NULL PRIMARY KEY, Name VARCHAR(200), Description VARCHAR(1000), GrpType VARCHAR(50), Cmpodr VARCHAR(50));
CREATE TABLE IF NOT EXISTS Stat_RptGroupsCatalog_R (ID UUID NOT NULL PRIMARY KEY, Cid UUID NOT NULL, Gid UUID NOT NULL, KEY (Cid), KEY (Gid));
CREATE TABLE IF NOT EXISTS Stat_RptTemplates (
  Tid UUID NOT NULL PRIMARY KEY, Gid UUID, Name VARCHAR(200), Description VARCHAR(1000),
  Createdate DATETIME(3), Updatedate DATETIME(3), CrtDataTyp INT NOT NULL DEFAULT 0, Compt LONGTEXT,
  Cmpodr VARCHAR(50), JoinId INT NOT NULL DEFAULT 0, PrnState INT NOT NULL DEFAULT 0, SqlView LONGTEXT, KEY (Gid));
CREATE TABLE IF NOT EXISTS Stat_RptTemplates_Extend (Tid UUID NOT NULL PRIMARY KEY, IsSorted INT DEFAULT 0, IsComment INT DEFAULT 0);
CREATE TABLE IF NOT EXISTS Stat_RptCatalogCfg (Cid UUID NOT NULL, Tid UUID NOT NULL, TidDsc VARCHAR(50), PRIMARY KEY (Cid, Tid));
CREATE TABLE IF NOT EXISTS Stat_RptCatalogTid (Cid UUID NOT NULL, Tid UUID NOT NULL, ParentTid UUID, KEY (Cid), KEY (Tid));
CREATE TABLE IF NOT EXISTS Stat_RptNodePeriods (
  Pid UUID NOT NULL PRIMARY KEY, SystemID INT NOT NULL DEFAULT 0, NodeId UUID, Description VARCHAR(500), OrderID INT NOT NULL DEFAULT 0,
  KEY (NodeId));
CREATE TABLE IF NOT EXISTS Stat_RptPeriodsCatalog_R (
  Pid UUID NOT NULL, Cid UUID NOT NULL, CidDesc VARCHAR(500), StartTime DATETIME(3), EndTime DATETIME(3), PRIMARY KEY (Pid, Cid), KEY (Cid));
CREATE TABLE IF NOT EXISTS Stat_RptNodeState (SystemID INT NOT NULL, NodeId UUID NOT NULL, Pid UUID, PRIMARY KEY (SystemID, NodeId));
CREATE TABLE IF NOT EXISTS Stat_CheckCalogInit (Cid UUID, NodeId UUID, State VARCHAR(10), UpdateTime DATETIME(3), KEY (NodeId));
CREATE TABLE IF NOT EXISTS Stat_RptCompareTemplates (Cid UUID, Gid UUID, Tid UUID, LastCid UUID, LastGid UUID, LastTid UUID, KEY (Cid), KEY (LastCid));
CREATE TABLE IF NOT EXISTS Stat_RptCompareTempCell (
  RecordId UUID NOT NULL PRIMARY KEY, Tid UUID, RelRid INT NOT NULL DEFAULT 0, RowId INT NOT NULL DEFAULT 0, ColId INT NOT NULL DEFAULT 0,
  LastTid UUID, LastRelRid INT NOT NULL DEFAULT 0, LastRowId INT NOT NULL DEFAULT 0, LastColId INT NOT NULL DEFAULT 0, KEY (Tid));

-- sheet areas and cells of a template
CREATE TABLE IF NOT EXISTS Stat_RptAreaDfn (
  Tid UUID NOT NULL, RelRid INT NOT NULL, Caption VARCHAR(200), ShId INT NOT NULL DEFAULT 0,
  TitleAbsRow INT NOT NULL DEFAULT 0, TitleAbsCol INT NOT NULL DEFAULT 0, AbsRow INT NOT NULL DEFAULT 0, AbsCol INT NOT NULL DEFAULT 0,
  RelRow INT NOT NULL DEFAULT 1, RelCol INT NOT NULL DEFAULT 1, RowNum INT NOT NULL DEFAULT 0, ColNum INT NOT NULL DEFAULT 0,
  ExtendType INT NOT NULL DEFAULT 0, OrderId INT NOT NULL DEFAULT 0, PRIMARY KEY (Tid, RelRid));
CREATE TABLE IF NOT EXISTS Stat_RptAreaDfnEdit (
  Tid UUID NOT NULL, RelRid INT NOT NULL, Caption VARCHAR(200), ShId INT NOT NULL DEFAULT 0, AbsRow INT NOT NULL DEFAULT 0,
  AbsCol INT NOT NULL DEFAULT 0, RelRow INT NOT NULL DEFAULT 1, RelCol INT NOT NULL DEFAULT 1, RowNum INT NOT NULL DEFAULT 0,
  ColNum INT NOT NULL DEFAULT 0, OrderId INT NOT NULL DEFAULT 0, PRIMARY KEY (Tid, RelRid));
CREATE TABLE IF NOT EXISTS Stat_RptAreaDfnDisplay (
  Tid UUID NOT NULL, RelRid INT NOT NULL, RelRow INT, RelCol INT, DisplayRowNum INT, DisplayColNum INT, KEY (Tid, RelRid));
CREATE TABLE IF NOT EXISTS Stat_RptSpecialAreaType (TypeId INT NOT NULL PRIMARY KEY, TypeDesc VARCHAR(100), OrderId INT NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS Stat_CellMerge (Tid UUID NOT NULL, RelRid INT NOT NULL, RowId INT NOT NULL, ColId INT NOT NULL, KEY (Tid));
CREATE TABLE IF NOT EXISTS Stat_RptCellState (
  Tid UUID NOT NULL, RelRid INT NOT NULL, RowId INT NOT NULL, ColId INT NOT NULL, IsWrite INT DEFAULT 1, Val VARCHAR(200), KEY (Tid));

-- indicator, auto-fill, check and compute definitions
CREATE TABLE IF NOT EXISTS Stat_RptRCDfn (
  Tid UUID NOT NULL, RelRid INT NOT NULL DEFAULT 0, RowId INT NOT NULL DEFAULT 0, ColId INT NOT NULL DEFAULT 0,
  JoinStr LONGTEXT, CdtStr LONGTEXT, SqlDesc LONGTEXT, CrtCdt LONGTEXT, OtherCdt INT NOT NULL DEFAULT 0, SqlTyp INT NOT NULL DEFAULT 0,
  FldTjFnt LONGTEXT, FldTjFntDsc LONGTEXT, JoinID INT DEFAULT 0, IsSql INT NOT NULL DEFAULT 0, ConditionDesc LONGTEXT,
  PRIMARY KEY (Tid, RelRid, RowId, ColId));
-- SaveSjyyAction writes a cell's own SQL (SqlTyp 10) with no join
ALTER TABLE Stat_RptRCDfn MODIFY JoinID INT DEFAULT 0;
CREATE TABLE IF NOT EXISTS Stat_RptJoinTbl (ID INT NOT NULL PRIMARY KEY, JoinStr LONGTEXT);
CREATE TABLE IF NOT EXISTS Stat_RptDataDfn (
  Id UUID NOT NULL PRIMARY KEY, Cid UUID, Gid UUID, Tid UUID, RelRid INT, RowId INT, ColId INT,
  ComptEqual LONGTEXT, ComptEqualDesc LONGTEXT, ComptEqualInfo LONGTEXT, KEY (Cid), KEY (Tid));
CREATE TABLE IF NOT EXISTS Stat_RptDataDefine (
  Cid UUID, Tid UUID, FldName VARCHAR(200), FldAddr VARCHAR(100), FldAddrRow INT, FldAddrCol INT, FldSheet INT, KEY (Tid));
CREATE TABLE IF NOT EXISTS Stat_RptComputeRCDfn (
  Tid UUID NOT NULL, RelRid INT NOT NULL, RowId INT NOT NULL, ColId INT NOT NULL, InpFrq INT NOT NULL DEFAULT 0, ComputeStr LONGTEXT, KEY (Tid));
CREATE TABLE IF NOT EXISTS Stat_RptCheckType (TypeId VARCHAR(20) NOT NULL PRIMARY KEY, TypeDesc VARCHAR(100));
CREATE TABLE IF NOT EXISTS Stat_RptCheckScope (ScopeId VARCHAR(20) NOT NULL PRIMARY KEY, ScopeDesc VARCHAR(100));
CREATE TABLE IF NOT EXISTS Stat_RptCheckCdt (
  Tid UUID NOT NULL, CheckScope VARCHAR(20) NOT NULL, CheckType VARCHAR(20) NOT NULL, CheckCdt LONGTEXT, CheckDsc LONGTEXT,
  PRIMARY KEY (Tid, CheckType, CheckScope));
CREATE TABLE IF NOT EXISTS Stat_RptCheckStateDesc (State VARCHAR(10) NOT NULL PRIMARY KEY, StatDesc VARCHAR(100));
CREATE TABLE IF NOT EXISTS Stat_RptCheckPoint (
  Id INT NOT NULL, Tid UUID, SqlStr LONGTEXT, SqlName VARCHAR(500), SqlDesc LONGTEXT, HasError INT DEFAULT 0,
  OrderId INT DEFAULT 0, KEY (Tid));
CREATE TABLE IF NOT EXISTS Stat_RptCheckPointNodeState (NodeId UUID, Id INT, Tid UUID, HasError INT DEFAULT 0, KEY (Tid));
CREATE TABLE IF NOT EXISTS Stat_RptCellSql (
  ID UUID NOT NULL PRIMARY KEY, Tid UUID, RelRid INT NOT NULL DEFAULT 0, RowId INT NOT NULL DEFAULT 0, ColId INT NOT NULL DEFAULT 0,
  `SQL` LONGTEXT, SQL1 LONGTEXT, SQL2 LONGTEXT, SQL3 LONGTEXT, SQL4 LONGTEXT, SQL5 LONGTEXT, KEY (Tid, RelRid, RowId, ColId));
CREATE TABLE IF NOT EXISTS Stat_RptCellCmpSQL (
  ID UUID NOT NULL PRIMARY KEY, Tid UUID, RelRid INT, RowId INT, ColId INT, `SQL` LONGTEXT, SqlDesc LONGTEXT, CmpName VARCHAR(200),
  CmpTid UUID, CmpRelRid INT, CmpRowId INT, CmpColId INT, NodeId UUID, KEY (Tid));
CREATE TABLE IF NOT EXISTS Stat_RptSQLView (Tid UUID NOT NULL, Type VARCHAR(10) NOT NULL, SqlContent LONGTEXT, PRIMARY KEY (Tid, Type));
CREATE TABLE IF NOT EXISTS Stat_RptReSqlSelect (SystemId INT, BrowseType VARCHAR(20), SelectStr LONGTEXT, JoinTbl LONGTEXT, OrderFld VARCHAR(200));

-- postils (批注), review points, files, covers
CREATE TABLE IF NOT EXISTS Stat_RptCellPostil (
  Tid UUID NOT NULL, RelRid INT, RowId INT, ColId INT, StyleFile VARCHAR(500), Title VARCHAR(500), Flag INT DEFAULT 0,
  TName VARCHAR(200), TOrder INT, TotalRowId INT, TotalColId INT, StartRow INT, CountCol INT, PieceId VARCHAR(50), InpFrq INT, KEY (Tid));
CREATE TABLE IF NOT EXISTS Stat_RptTemplatesExpDfn (
  Tid UUID NOT NULL, OrderId INT NOT NULL DEFAULT 0, Name VARCHAR(200), Description VARCHAR(1000), StyleFile VARCHAR(500),
  StartRow INT, TotalRowId INT, TotalColId INT, CountCol INT, Flag INT DEFAULT 0, DataSrc LONGTEXT, Val LONGTEXT, KEY (Tid));
CREATE TABLE IF NOT EXISTS Stat_RptKeyReviewPoints (
  RecordId UUID NOT NULL PRIMARY KEY, Name VARCHAR(500), `Desc` LONGTEXT, IsMany TINYINT(1) DEFAULT 0, Cid UUID, OrderId INT DEFAULT 0);
CREATE TABLE IF NOT EXISTS Stat_RptKeyReviewPointsRCDfn (RecordId UUID, RowId INT, ColId INT, `SQL` LONGTEXT, IsUName TINYINT(1) DEFAULT 0, KEY (RecordId));
CREATE TABLE IF NOT EXISTS Stat_RptTemplate_Files (
  FileId UUID NOT NULL PRIMARY KEY, FileName VARCHAR(500), FileExcelData LONGBLOB, FileCellData LONGBLOB, FileOtherData LONGBLOB);
CREATE TABLE IF NOT EXISTS Stat_RptTemplatesExp_Files LIKE Stat_RptTemplate_Files;
CREATE TABLE IF NOT EXISTS Stat_RptPostil_Files LIKE Stat_RptTemplate_Files;
CREATE TABLE IF NOT EXISTS Stat_RptCatalog_Files LIKE Stat_RptTemplate_Files;
CREATE TABLE IF NOT EXISTS Stat_RptKeyReviewPoints_Files (FileId UUID NOT NULL PRIMARY KEY, FileName VARCHAR(500), FileCellData LONGBLOB);
CREATE TABLE IF NOT EXISTS Stat_RptTemplateDsc_Files (FileId UUID NOT NULL PRIMARY KEY, FileName VARCHAR(500), FileDocData LONGBLOB);
CREATE TABLE IF NOT EXISTS Stat_RptData_Files (Uid UUID NOT NULL, Tid UUID NOT NULL, FileCellData LONGBLOB, PRIMARY KEY (Uid, Tid));
CREATE TABLE IF NOT EXISTS Stat_RptCoverDfn (
  Cid UUID, Gid UUID NOT NULL PRIMARY KEY, Title1 VARCHAR(500), Title2 VARCHAR(500), Scope VARCHAR(500), Unit1 VARCHAR(500),
  Unit2 VARCHAR(500), Time1 DATETIME(3), Time2 DATETIME(3), CmtTime DATETIME(3), Secret VARCHAR(100));
CREATE TABLE IF NOT EXISTS Stat_RptDscCoverDfn LIKE Stat_RptCoverDfn;
CREATE TABLE IF NOT EXISTS Stat_RptCoverPos (
  ID UUID NOT NULL PRIMARY KEY, Cid UUID, Dsc VARCHAR(500), TblName VARCHAR(100), FldName VARCHAR(100), Pos VARCHAR(50),
  PosSheet INT, PosRow INT, PosCol INT);

-- units (填报单位) and their hierarchy per period, report relations, submission
CREATE TABLE IF NOT EXISTS Stat_RptUnits (
  Uid UUID NOT NULL PRIMARY KEY, Uorder INT NOT NULL DEFAULT 0, Name VARCHAR(200), RptName VARCHAR(200), Tel VARCHAR(100),
  USpell VARCHAR(100), RptTime DATETIME(3), StatTime VARCHAR(50), updateRptTime VARCHAR(50), ErrDsc LONGTEXT, Grade VARCHAR(50),
  Assess VARCHAR(200), UnitCode VARCHAR(100), Address VARCHAR(500), RelMan VARCHAR(100), RegionCode VARCHAR(100),
  PostCode VARCHAR(20), Dept VARCHAR(200), Subject VARCHAR(200), IsCenter VARCHAR(10), UnitLevel VARCHAR(50),
  PrepareLevel VARCHAR(50), GKDmcod VARCHAR(50), UnitType INT NOT NULL DEFAULT 0, MobileTel VARCHAR(100), Email VARCHAR(200),
  RelLeader VARCHAR(100));
CREATE TABLE IF NOT EXISTS Stat_RptUnits_Hiber (
  DmCod UUID NOT NULL, DmParentCod UUID NOT NULL, DmParentLev INT NOT NULL DEFAULT 0, PRIMARY KEY (DmCod, DmParentCod), KEY (DmParentCod));
CREATE TABLE IF NOT EXISTS Stat_RptGrpUnits_Hiber LIKE Stat_RptUnits_Hiber;
CREATE TABLE IF NOT EXISTS Stat_RptUnits_Periods_R (Uid UUID NOT NULL, Pid UUID NOT NULL, NodeID UUID, PRIMARY KEY (Uid, Pid), KEY (Pid));
CREATE TABLE IF NOT EXISTS Stat_RptUnits_DmCod_R (UID UUID NOT NULL, DmCod VARCHAR(50), Pid UUID, KEY (UID));
CREATE TABLE IF NOT EXISTS Stat_RptUnitRel (Uid UUID NOT NULL, RelB00 CHAR(36) NOT NULL, IsIncludeChild INT NOT NULL DEFAULT 0,
  PRIMARY KEY (Uid, RelB00), KEY (RelB00));
CREATE TABLE IF NOT EXISTS Stat_RptUnitRptRelate (
  Uid UUID NOT NULL, Cid UUID, Gid UUID, Tid UUID NOT NULL, OrderId INT NOT NULL DEFAULT 0, PRIMARY KEY (Uid, Tid), KEY (Cid));
CREATE TABLE IF NOT EXISTS Stat_RptUnitSubmit (
  Uid UUID NOT NULL, SubmitUid UUID NOT NULL, SubmitLevel INT NOT NULL DEFAULT 1, Cid UUID, Gid UUID, Tid UUID,
  State VARCHAR(10), KEY (Uid), KEY (SubmitUid));
CREATE TABLE IF NOT EXISTS Stat_RptCompareUnit (Pid UUID, Cid UUID, Uid UUID, LastPid UUID, LastCid UUID, LastUid UUID, KEY (Uid), KEY (LastUid));
CREATE TABLE IF NOT EXISTS Stat_RptUid_LastUid (Uid UUID NOT NULL, LastUid UUID NOT NULL, KEY (Uid));
CREATE TABLE IF NOT EXISTS Stat_RptDataUpdateTime (Uid UUID NOT NULL, Tid UUID NOT NULL, UpdateTime DATETIME(3), PRIMARY KEY (Uid, Tid));
CREATE TABLE IF NOT EXISTS Stat_RptFeedbackCmdInfo (DmCod VARCHAR(50) NOT NULL PRIMARY KEY, DmCpt VARCHAR(200), DmType INT DEFAULT 1);
-- the node hierarchy of the statistics systems (SysUtil.GetNodeTableName: 2015 party, 5010, 3000-3003)
CREATE TABLE IF NOT EXISTS Z_Node_PartyStat_R (NodeID UUID NOT NULL PRIMARY KEY, ParentID UUID);
CREATE TABLE IF NOT EXISTS Z_Node_ZENVEREXStat_R LIKE Z_Node_PartyStat_R;
CREATE TABLE IF NOT EXISTS Z_Node_ZaldetorStat_R LIKE Z_Node_PartyStat_R;
-- a node's name (the submission overview, SubmitQueryAction)
ALTER TABLE Z_Node_PartyStat_R ADD COLUMN IF NOT EXISTS Name VARCHAR(100);
ALTER TABLE Z_Node_ZENVEREXStat_R ADD COLUMN IF NOT EXISTS Name VARCHAR(100);
ALTER TABLE Z_Node_ZaldetorStat_R ADD COLUMN IF NOT EXISTS Name VARCHAR(100);
CREATE TABLE IF NOT EXISTS Stat_Input_Query_Template_R (QueryTemplateId UUID NOT NULL PRIMARY KEY);

-- package import: old id -> new id while a template package is read in
CREATE TABLE IF NOT EXISTS Stat_RptCiteTid (Tid UUID, Gid UUID, NewTid UUID, NewGid UUID);
CREATE TABLE IF NOT EXISTS Stat_RptCiteGid (Gid UUID, NewGid UUID);
CREATE TABLE IF NOT EXISTS Stat_RptCitePostilFile (FileId UUID, NewFileId UUID);
CREATE TABLE IF NOT EXISTS Stat_RptCiteTemplatesExpFile (FileId UUID, NewFileId UUID);

-- cadre tables the unit trees and the auto-fill read (created by their own modules when joined)
CREATE TABLE IF NOT EXISTS B01 (B00 CHAR(36) NOT NULL PRIMARY KEY);
ALTER TABLE B01 ADD COLUMN IF NOT EXISTS B0101 VARCHAR(200), ADD COLUMN IF NOT EXISTS BJXB0199 VARCHAR(10);
CREATE TABLE IF NOT EXISTS B01_Node_R (B00 CHAR(36) NOT NULL, NodeID CHAR(36) NOT NULL, PRIMARY KEY (B00, NodeID));
CREATE TABLE IF NOT EXISTS ZB02_Hiber (DmCod CHAR(36) NOT NULL, DmParentCod CHAR(36) NOT NULL, DmParentLev INT NOT NULL DEFAULT 1,
  PRIMARY KEY (DmCod, DmParentCod));
CREATE TABLE IF NOT EXISTS A01 (A00 CHAR(36) NOT NULL PRIMARY KEY);
ALTER TABLE A01 ADD COLUMN IF NOT EXISTS A0101 VARCHAR(100), ADD COLUMN IF NOT EXISTS A0104 VARCHAR(10),
  ADD COLUMN IF NOT EXISTS BJXA0119 CHAR(36), ADD COLUMN IF NOT EXISTS BJXA0198 VARCHAR(10), ADD COLUMN IF NOT EXISTS BJXA0109 VARCHAR(10);
-- pinyin initial of each character (GetPy)
CREATE TABLE IF NOT EXISTS s_hz (hz VARCHAR(4) NOT NULL PRIMARY KEY, hzpy VARCHAR(20));

DELIMITER //
-- The per-catalog tables: data, row comments, postils, check results and states, cell files, feedback,
-- postil-template texts and the code lists of the unit form.
CREATE OR REPLACE PROCEDURE Stat_Create_RptUserDataTbl_CID(IN cid VARCHAR(40))
BEGIN
  DECLARE c VARCHAR(40) DEFAULT REPLACE(REPLACE(REPLACE(cid, '{', ''), '}', ''), '`', '');
  SET @s = CONCAT('CREATE TABLE IF NOT EXISTS `Stat_RptData', c, '` (Uid UUID NOT NULL, Tid UUID NOT NULL, RelRid INT NOT NULL, ',
    'RowId INT NOT NULL, ColId INT NOT NULL, Val BIGINT NOT NULL DEFAULT 0, V_Type INT NOT NULL DEFAULT 0, KEY (Uid, Tid))');
  PREPARE st FROM @s; EXECUTE st; DEALLOCATE PREPARE st;
  SET @s = CONCAT('CREATE TABLE IF NOT EXISTS `Stat_RptComment', c, '` (Uid UUID NOT NULL, Tid UUID NOT NULL, RelRid INT NOT NULL, ',
    'RowId INT NOT NULL, Comment LONGTEXT, KEY (Uid, Tid))');
  PREPARE st FROM @s; EXECUTE st; DEALLOCATE PREPARE st;
  SET @s = CONCAT('CREATE TABLE IF NOT EXISTS `Stat_RptPostil', c, '` (Uid UUID NOT NULL, Tid UUID NOT NULL, RelRid INT NOT NULL, ',
    'RowId INT NOT NULL, ColId INT NOT NULL, Val LONGTEXT, ValTitle LONGTEXT, KEY (Uid, Tid))');
  PREPARE st FROM @s; EXECUTE st; DEALLOCATE PREPARE st;
  SET @s = CONCAT('CREATE TABLE IF NOT EXISTS `Stat_RptCheckInfo', c, '` (ID UUID NOT NULL PRIMARY KEY, UID UUID NOT NULL, TID UUID NOT NULL, ',
    'CheckType VARCHAR(20), CheckScope VARCHAR(20), CheckDesc LONGTEXT, CheckResult LONGTEXT, CheckRange LONGTEXT, KEY (UID, TID))');
  PREPARE st FROM @s; EXECUTE st; DEALLOCATE PREPARE st;
  SET @s = CONCAT('CREATE TABLE IF NOT EXISTS `Stat_RptCheckState', c, '` (Uid UUID NOT NULL, Tid UUID NOT NULL, State VARCHAR(10), PRIMARY KEY (Uid, Tid))');
  PREPARE st FROM @s; EXECUTE st; DEALLOCATE PREPARE st;
  SET @s = CONCAT('CREATE TABLE IF NOT EXISTS `Stat_RptDataFile', c, '` (Uid UUID NOT NULL, UnitName VARCHAR(200), Tid UUID NOT NULL, ',
    'RelRid INT, RowId INT, ColId INT, FileName VARCHAR(500), ValFile LONGBLOB, KEY (Uid, Tid))');
  PREPARE st FROM @s; EXECUTE st; DEALLOCATE PREPARE st;
  SET @s = CONCAT('CREATE TABLE IF NOT EXISTS `Stat_RptFeedbackInfo', c, '` (Uid UUID NOT NULL, Tid UUID NOT NULL, RelRid INT, RowId INT, ',
    'ColId INT, ShenHeDesc LONGTEXT, NodeId UUID, ShenHeDescOne LONGTEXT, ValCmd VARCHAR(50), KEY (Uid, Tid))');
  PREPARE st FROM @s; EXECUTE st; DEALLOCATE PREPARE st;
  SET @s = CONCAT('CREATE TABLE IF NOT EXISTS `Stat_RptTemplatesExpData', c, '` (Uid UUID NOT NULL, Tid UUID NOT NULL, OrderId INT, ',
    'Val LONGTEXT, ValTitle LONGTEXT, KEY (Uid, Tid))');
  PREPARE st FROM @s; EXECUTE st; DEALLOCATE PREPARE st;
  SET @s = CONCAT('CREATE TABLE IF NOT EXISTS `Stat_RptUnitDMDfn', c, '` (DmCod VARCHAR(50) NOT NULL, DmCpt VARCHAR(200), Type VARCHAR(50), KEY (Type))');
  PREPARE st FROM @s; EXECUTE st; DEALLOCATE PREPARE st;
END//

CREATE OR REPLACE PROCEDURE Stat_Delete_RptUserDataTbl_CID(IN cid VARCHAR(40))
BEGIN
  DECLARE c VARCHAR(40) DEFAULT REPLACE(REPLACE(REPLACE(cid, '{', ''), '}', ''), '`', '');
  SET @s = CONCAT('DROP TABLE IF EXISTS `Stat_RptData', c, '`, `Stat_RptComment', c, '`, `Stat_RptPostil', c, '`, `Stat_RptCheckInfo', c,
    '`, `Stat_RptCheckState', c, '`, `Stat_RptDataFile', c, '`, `Stat_RptFeedbackInfo', c,
    '`, `Stat_RptTemplatesExpData', c, '`, `Stat_RptUnitDMDfn', c, '`');
  PREPARE st FROM @s; EXECUTE st; DEALLOCATE PREPARE st;
END//

-- Undoes a failed template-package import (033 AcceptDb.Main's catch block): removes what the import wrote
-- for the catalog (年度) p_cid: its periods, its groups' templates with their definitions and files, the
-- groups, the catalog's own rows and its per-catalog tables.
CREATE OR REPLACE PROCEDURE proc_AcceptDBInfoDel(IN p_cid VARCHAR(40))
BEGIN
  DECLARE c VARCHAR(40) DEFAULT REPLACE(REPLACE(p_cid, '{', ''), '}', '');
  IF c <> '' THEN
    DROP TEMPORARY TABLE IF EXISTS acceptdb_tids;
    CREATE TEMPORARY TABLE acceptdb_tids AS
      SELECT t.Tid FROM Stat_RptTemplates t JOIN Stat_RptGroupsCatalog_R r ON r.Gid = t.Gid WHERE r.Cid = c;
    DELETE FROM Stat_RptPostil_Files WHERE FileId IN (SELECT StyleFile FROM Stat_RptCellPostil WHERE Tid IN (SELECT Tid FROM acceptdb_tids));
    DELETE FROM Stat_RptTemplatesExp_Files WHERE FileId IN (SELECT StyleFile FROM Stat_RptTemplatesExpDfn WHERE Tid IN (SELECT Tid FROM acceptdb_tids));
    DELETE FROM Stat_RptTemplate_Files WHERE FileId IN (SELECT Tid FROM acceptdb_tids);
    DELETE FROM Stat_RptTemplateDsc_Files WHERE FileId IN (SELECT Tid FROM acceptdb_tids);
    DELETE FROM Stat_RptTemplates_Extend WHERE Tid IN (SELECT Tid FROM acceptdb_tids);
    DELETE FROM Stat_RptAreaDfn WHERE Tid IN (SELECT Tid FROM acceptdb_tids);
    DELETE FROM Stat_RptAreaDfnEdit WHERE Tid IN (SELECT Tid FROM acceptdb_tids);
    DELETE FROM Stat_RptAreaDfnDisplay WHERE Tid IN (SELECT Tid FROM acceptdb_tids);
    DELETE FROM Stat_CellMerge WHERE Tid IN (SELECT Tid FROM acceptdb_tids);
    DELETE FROM Stat_RptCellState WHERE Tid IN (SELECT Tid FROM acceptdb_tids);
    DELETE FROM Stat_RptRCDfn WHERE Tid IN (SELECT Tid FROM acceptdb_tids);
    DELETE FROM Stat_RptComputeRCDfn WHERE Tid IN (SELECT Tid FROM acceptdb_tids);
    DELETE FROM Stat_RptCheckCdt WHERE Tid IN (SELECT Tid FROM acceptdb_tids);
    DELETE FROM Stat_RptCheckPoint WHERE Tid IN (SELECT Tid FROM acceptdb_tids);
    DELETE FROM Stat_RptCellSql WHERE Tid IN (SELECT Tid FROM acceptdb_tids);
    DELETE FROM Stat_RptCellCmpSQL WHERE Tid IN (SELECT Tid FROM acceptdb_tids);
    DELETE FROM Stat_RptSQLView WHERE Tid IN (SELECT Tid FROM acceptdb_tids);
    DELETE FROM Stat_RptCellPostil WHERE Tid IN (SELECT Tid FROM acceptdb_tids);
    DELETE FROM Stat_RptTemplatesExpDfn WHERE Tid IN (SELECT Tid FROM acceptdb_tids);
    DELETE FROM Stat_RptTemplates WHERE Tid IN (SELECT Tid FROM acceptdb_tids);
    DROP TEMPORARY TABLE acceptdb_tids;
    DELETE FROM Stat_RptGroups WHERE Gid IN (SELECT Gid FROM Stat_RptGroupsCatalog_R WHERE Cid = c);
    DELETE FROM Stat_RptNodePeriods WHERE Pid IN (SELECT Pid FROM Stat_RptPeriodsCatalog_R WHERE Cid = c);
    DELETE FROM Stat_RptPeriodsCatalog_R WHERE Cid = c;
    DELETE FROM Stat_RptGroupsCatalog_R WHERE Cid = c;
    DELETE FROM Stat_RptCatalogCfg WHERE Cid = c;
    DELETE FROM Stat_RptCatalogTid WHERE Cid = c;
    DELETE FROM Stat_RptDataDfn WHERE Cid = c;
    DELETE FROM Stat_RptCoverDfn WHERE Cid = c;
    DELETE FROM Stat_RptDscCoverDfn WHERE Cid = c;
    DELETE FROM Stat_RptCoverPos WHERE Cid = c;
    DELETE FROM Stat_RptKeyReviewPoints WHERE Cid = c;
    DELETE FROM Stat_RptUnitRptRelate WHERE Cid = c;
    DELETE FROM Stat_RptCatalog_Files WHERE FileId = c;
    DELETE FROM Stat_RptCatalog WHERE Cid = c;
    CALL Stat_Delete_RptUserDataTbl_CID(c);
  END IF;
END//

-- A stored value as a number: Val with V_Type decimal places.
CREATE OR REPLACE FUNCTION GetValue(val BIGINT, v_type INT) RETURNS DOUBLE DETERMINISTIC
  RETURN val / POW(10, IFNULL(v_type, 0))//
CREATE OR REPLACE FUNCTION Get_stat_RptDataValue(val BIGINT, v_type INT) RETURNS DOUBLE DETERMINISTIC
  RETURN val / POW(10, IFNULL(v_type, 0))//

-- Pinyin initials of a name (unit spelling), one per character through s_hz; other characters as written.
CREATE OR REPLACE FUNCTION GetPy(s VARCHAR(500)) RETURNS VARCHAR(500) READS SQL DATA
BEGIN
  DECLARE i INT DEFAULT 1; DECLARE r VARCHAR(500) DEFAULT ''; DECLARE ch VARCHAR(4); DECLARE p VARCHAR(10);
  WHILE i <= CHAR_LENGTH(IFNULL(s, '')) DO
    SET ch = SUBSTRING(s, i, 1); SET p = NULL;
    SELECT LEFT(hzpy, 1) INTO p FROM s_hz WHERE hz = ch LIMIT 1;
    SET r = CONCAT(r, UPPER(IFNULL(p, ch))); SET i = i + 1;
  END WHILE;
  RETURN r;
END//
-- Filter check of a postil (说明) a unit must fill (createPostilLjjh writes the call into Stat_RptCheckPoint,
-- FilterCheck runs it per unit): one row when the unit's postil of the cell, or of any cell of the postil
-- block pieceId, is empty in its catalog's Stat_RptPostil<cid>.
CREATE OR REPLACE PROCEDURE Stat_PostilLJJH(IN p_tid VARCHAR(40), IN p_relrid VARCHAR(20), IN p_colid VARCHAR(20), IN p_rowid VARCHAR(20),
  IN p_flag VARCHAR(20), IN p_piece VARCHAR(50), IN p_uid VARCHAR(40))
BEGIN
  DECLARE c VARCHAR(40);
  SELECT Cid INTO c FROM Stat_RptUnitRptRelate WHERE Uid = p_uid AND Tid = p_tid LIMIT 1;
  SET @s = CONCAT('SELECT 1 AS HasError FROM DUAL WHERE NOT EXISTS (SELECT 1 FROM `Stat_RptPostil', IFNULL(c, ''), '` p ',
    'WHERE p.Uid = ? AND p.Tid = ? AND IFNULL(p.Val, '''') <> '''' AND (? <> '''' AND EXISTS (SELECT 1 FROM Stat_RptCellPostil cp ',
    'WHERE cp.Tid = p.Tid AND cp.PieceId = ? AND cp.RelRid = p.RelRid AND cp.RowId = p.RowId AND cp.ColId = p.ColId) ',
    'OR ? = '''' AND p.RelRid = ? AND p.RowId = ? AND p.ColId = ?))');
  SET @u = p_uid, @t = p_tid, @pc = IFNULL(p_piece, ''), @r = p_relrid, @row = p_rowid, @col = p_colid;
  PREPARE st FROM @s; EXECUTE st USING @u, @t, @pc, @pc, @pc, @r, @row, @col; DEALLOCATE PREPARE st;
END//

-- Period initialisation (SetInit): the old period's units under the old top unit oldDmcod are copied into the
-- new period under its top unit dmcod (units already carried over, in Stat_RptCompareUnit, are kept), with
-- their hierarchy, report relations and submit lines mapped through Stat_RptCompareTemplates, their
-- organisation ranges and the old -> new unit pairs; the catalog is then marked initialised for the node.
CREATE OR REPLACE PROCEDURE stat_rptInitUnit(IN p_pid VARCHAR(40), IN p_cid VARCHAR(40), IN p_oldPid VARCHAR(40), IN p_oldCid VARCHAR(40),
  IN p_dmcod VARCHAR(40), IN p_oldDmcod VARCHAR(40), IN p_node VARCHAR(40), IN p_system VARCHAR(20))
BEGIN
  DROP TEMPORARY TABLE IF EXISTS stat_initmap;
  CREATE TEMPORARY TABLE stat_initmap (Uid UUID NOT NULL, LastUid UUID NOT NULL PRIMARY KEY, IsNew INT NOT NULL DEFAULT 1);
  INSERT IGNORE INTO stat_initmap (Uid, LastUid, IsNew) VALUES (p_dmcod, p_oldDmcod, 0);
  INSERT IGNORE INTO stat_initmap (Uid, LastUid, IsNew)
    WITH RECURSIVE u (DmCod) AS (SELECT DmCod FROM Stat_RptUnits_Hiber WHERE DmParentCod = p_oldDmcod AND DmParentLev = 1
      UNION SELECT h.DmCod FROM Stat_RptUnits_Hiber h JOIN u ON h.DmParentCod = u.DmCod AND h.DmParentLev = 1)
    SELECT IFNULL(MAX(c.Uid), UUID()), u.DmCod, MAX(c.Uid) IS NULL FROM u
      LEFT JOIN Stat_RptCompareUnit c ON c.LastUid = u.DmCod AND c.Cid = p_cid AND c.LastCid = p_oldCid GROUP BY u.DmCod;
  INSERT INTO Stat_RptUnits (Uid, Uorder, Name, RptName, Tel, USpell, UnitCode, Address, RelMan, RelLeader, RegionCode, PostCode, Dept,
      Subject, IsCenter, UnitLevel, PrepareLevel, GKDmcod, UnitType, MobileTel, Email)
    SELECT m.Uid, Uorder, Name, RptName, Tel, USpell, UnitCode, Address, RelMan, RelLeader, RegionCode, PostCode, Dept,
      Subject, IsCenter, UnitLevel, PrepareLevel, GKDmcod, UnitType, MobileTel, Email
    FROM stat_initmap m JOIN Stat_RptUnits u ON u.Uid = m.LastUid WHERE m.IsNew = 1;
  INSERT IGNORE INTO Stat_RptUnits_Hiber (DmCod, DmParentCod, DmParentLev)
    SELECT a.Uid, b.Uid, h.DmParentLev FROM Stat_RptUnits_Hiber h JOIN stat_initmap a ON h.DmCod = a.LastUid
      JOIN stat_initmap b ON h.DmParentCod = b.LastUid WHERE a.IsNew = 1;
  INSERT IGNORE INTO Stat_RptUnits_Periods_R (Uid, Pid, NodeID) SELECT Uid, p_pid, p_node FROM stat_initmap WHERE IsNew = 1;
  INSERT INTO Stat_RptUnitSubmit (Uid, SubmitUid, SubmitLevel, Cid, Gid, Tid, State)
    SELECT a.Uid, b.Uid, s.SubmitLevel, t.Cid, t.Gid, t.Tid, '1' FROM Stat_RptUnitSubmit s
      JOIN stat_initmap a ON s.Uid = a.LastUid JOIN stat_initmap b ON s.SubmitUid = b.LastUid
      JOIN Stat_RptCompareTemplates t ON s.Tid = t.LastTid AND s.Gid = t.LastGid AND s.Cid = t.LastCid
    WHERE t.Cid = p_cid AND a.IsNew = 1;
  INSERT IGNORE INTO Stat_RptUnitRptRelate (Uid, Cid, Gid, Tid, OrderId)
    SELECT a.Uid, t.Cid, t.Gid, t.Tid, r.OrderId FROM Stat_RptUnitRptRelate r JOIN stat_initmap a ON r.Uid = a.LastUid
      JOIN Stat_RptCompareTemplates t ON r.Tid = t.LastTid AND r.Gid = t.LastGid AND r.Cid = t.LastCid
    WHERE t.Cid = p_cid AND a.IsNew = 1;
  INSERT IGNORE INTO Stat_RptUnitRel (Uid, RelB00, IsIncludeChild)
    SELECT a.Uid, r.RelB00, r.IsIncludeChild FROM Stat_RptUnitRel r JOIN stat_initmap a ON r.Uid = a.LastUid WHERE a.IsNew = 1;
  INSERT INTO Stat_RptCompareUnit (Pid, Cid, Uid, LastPid, LastCid, LastUid)
    SELECT p_pid, p_cid, Uid, p_oldPid, p_oldCid, LastUid FROM stat_initmap WHERE IsNew = 1;
  INSERT INTO Stat_CheckCalogInit (Cid, NodeId, State, UpdateTime) VALUES (p_cid, p_node, '1', NOW());
  DROP TEMPORARY TABLE stat_initmap;
END//

-- Organisations (B01, comma-separated B00s) added as statistical units of the node's period: each one not yet
-- a unit there becomes a unit named after it, under the period's top unit, with the organisation as its range.
CREATE OR REPLACE PROCEDURE stat_SelectOrgansAsStat(IN p_b00s LONGTEXT, IN p_pid VARCHAR(40), IN p_node VARCHAR(40))
BEGIN
  DECLARE top VARCHAR(40);
  SELECT h.DmCod INTO top FROM Stat_RptUnits_Hiber h JOIN Stat_RptUnits_Periods_R p ON p.Uid = h.DmCod
    WHERE p.Pid = p_pid AND p.NodeID = p_node AND h.DmParentLev = 0 LIMIT 1;
  DROP TEMPORARY TABLE IF EXISTS stat_organs;
  CREATE TEMPORARY TABLE stat_organs SELECT UUID() AS Uid, B00, B0101 FROM B01
    WHERE FIND_IN_SET(B00, REPLACE(p_b00s, ' ', '')) AND NOT EXISTS (SELECT 1 FROM Stat_RptUnitRel r
      JOIN Stat_RptUnits_Periods_R p ON p.Uid = r.Uid AND p.Pid = p_pid WHERE r.RelB00 = B01.B00);
  INSERT INTO Stat_RptUnits (Uid, Uorder, Name, RptName, UnitType) SELECT Uid, 0, B0101, B0101, 0 FROM stat_organs;
  INSERT INTO Stat_RptUnits_Hiber (DmCod, DmParentCod, DmParentLev)
    SELECT Uid, IFNULL(top, '00000000-0000-0000-0000-000000000000'), IF(top IS NULL, 0, 1) FROM stat_organs;
  INSERT INTO Stat_RptUnits_Periods_R (Uid, Pid, NodeID) SELECT Uid, p_pid, p_node FROM stat_organs;
  INSERT INTO Stat_RptUnitRel (Uid, RelB00, IsIncludeChild) SELECT Uid, B00, 0 FROM stat_organs;
  DROP TEMPORARY TABLE stat_organs;
END//
DELIMITER ;
