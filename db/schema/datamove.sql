-- Data move (045 SolraDex.DataMove.Data, 046 SolraDex.DataMove.Web, 059 SolraDex.GBDataMove.Web, 015/035
-- offline message bags): the tables and code tables the export/import code reads and writes, columns as
-- the code names them. Shared tables are created only if missing and then given the columns used here.

-- ---- code tables the package agent sheets and the export SQL join (DmCod → DmCpt) ----
CREATE TABLE IF NOT EXISTS JB007 (DmCod VARCHAR(20) NOT NULL PRIMARY KEY, DmCpt VARCHAR(200));
CREATE TABLE IF NOT EXISTS GB22611 (DmCod VARCHAR(20) NOT NULL PRIMARY KEY, DmCpt VARCHAR(200));
CREATE TABLE IF NOT EXISTS GB3304 (DmCod VARCHAR(20) NOT NULL PRIMARY KEY, DmCpt VARCHAR(200));
CREATE TABLE IF NOT EXISTS GB4762 (DmCod VARCHAR(20) NOT NULL PRIMARY KEY, DmCpt VARCHAR(200));
CREATE TABLE IF NOT EXISTS ZB80 (DmCod VARCHAR(20) NOT NULL PRIMARY KEY, DmCpt VARCHAR(200));
CREATE TABLE IF NOT EXISTS ZB09 (DmCod VARCHAR(20) NOT NULL PRIMARY KEY, DmCpt VARCHAR(200));
CREATE TABLE IF NOT EXISTS ZB14 (DmCod VARCHAR(20) NOT NULL PRIMARY KEY, DmCpt VARCHAR(200));
CREATE TABLE IF NOT EXISTS ZB90 (DmCod VARCHAR(20) NOT NULL PRIMARY KEY, DmCpt VARCHAR(200));
CREATE TABLE IF NOT EXISTS BJ520 (DmCod VARCHAR(20) NOT NULL PRIMARY KEY, DmCpt VARCHAR(200));

-- ---- export scope work tables (046 CanExportData/GetDanweiIdByOganId, 045 D01.GetAllIDsUnder/B01.GetB01IdsByOrgan) ----
CREATE TABLE IF NOT EXISTS DataExport_D01_temp (Dmcod CHAR(36) NOT NULL);
CREATE TABLE IF NOT EXISTS DataExport_B01_temp (Dmcod CHAR(36) NOT NULL);

-- ---- code tables of units (ZB02) and organisations (PartyMana) as a package carries them (ZB02_Agent,
--      PARTYMANA_Agent) and the import writes them back ----
CREATE TABLE IF NOT EXISTS ZB02 (DmCod CHAR(36) NOT NULL PRIMARY KEY);
ALTER TABLE ZB02 ADD COLUMN IF NOT EXISTS DmGrp VARCHAR(50), ADD COLUMN IF NOT EXISTS DmCpt VARCHAR(200),
  ADD COLUMN IF NOT EXISTS DmLevCod VARCHAR(100), ADD COLUMN IF NOT EXISTS DmAbr1 VARCHAR(200),
  ADD COLUMN IF NOT EXISTS DmAbr2 VARCHAR(200), ADD COLUMN IF NOT EXISTS InpAbr VARCHAR(200),
  ADD COLUMN IF NOT EXISTS DmHnd VARCHAR(200), ADD COLUMN IF NOT EXISTS InpFrq INT NOT NULL DEFAULT 0,
  ADD COLUMN IF NOT EXISTS YesPrv INT DEFAULT 1, ADD COLUMN IF NOT EXISTS Attribute INT DEFAULT 0,
  ADD COLUMN IF NOT EXISTS IsCanUse TINYINT(1) DEFAULT 1;
CREATE TABLE IF NOT EXISTS PartyMana (DmCod CHAR(36) NOT NULL PRIMARY KEY);
ALTER TABLE PartyMana ADD COLUMN IF NOT EXISTS DmGrp VARCHAR(50), ADD COLUMN IF NOT EXISTS DmCpt VARCHAR(200),
  ADD COLUMN IF NOT EXISTS DmLevCod VARCHAR(200), ADD COLUMN IF NOT EXISTS DmAbr1 VARCHAR(200),
  ADD COLUMN IF NOT EXISTS DmAbr2 VARCHAR(200), ADD COLUMN IF NOT EXISTS InpAbr VARCHAR(200),
  ADD COLUMN IF NOT EXISTS DmHnd VARCHAR(200), ADD COLUMN IF NOT EXISTS InpFrq INT DEFAULT 0,
  ADD COLUMN IF NOT EXISTS YesPrv INT DEFAULT 1, ADD COLUMN IF NOT EXISTS Attribute INT DEFAULT 0,
  ADD COLUMN IF NOT EXISTS IsCanUse TINYINT(1) DEFAULT 1, ADD COLUMN IF NOT EXISTS Flag INT DEFAULT 0,
  ADD COLUMN IF NOT EXISTS CanMana TINYINT(1) DEFAULT 1;

-- units: the agent sheet's 单位常用缩名 (045 B01 agent SQL, CheckAgent writes it back to B0108)
CREATE TABLE IF NOT EXISTS B01 (B00 CHAR(36) NOT NULL PRIMARY KEY);
ALTER TABLE B01 ADD COLUMN IF NOT EXISTS B0108 VARCHAR(100);

-- ---- functions the import SQL calls (045 ImportUnit/ImportOrgan) ----
DELIMITER //
-- level code of a code being added under p_parent: the parent's level code followed by the next
-- three-digit number among its direct children (top level when the parent is the all-zero id);
-- p_levcod (the code's level code in the package) is kept when it is already free there.
CREATE OR REPLACE FUNCTION GetLevelCodZB02(p_parent VARCHAR(40), p_levcod VARCHAR(100)) RETURNS VARCHAR(100) READS SQL DATA
BEGIN
  DECLARE v_base VARCHAR(100) DEFAULT IFNULL((SELECT DmLevCod FROM ZB02 WHERE DmCod = p_parent), '');
  IF p_levcod <> '' AND p_levcod LIKE CONCAT(v_base, '___') AND NOT EXISTS (SELECT 1 FROM ZB02 WHERE DmLevCod = p_levcod) THEN
    RETURN p_levcod;
  END IF;
  RETURN CONCAT(v_base, LPAD((SELECT COUNT(*) + 1 FROM ZB02_Hiber WHERE DmParentCod = p_parent AND DmParentLev IN (0, 1)), 3, '0'));
END//
CREATE OR REPLACE FUNCTION GetLevelCodPartymana(p_parent VARCHAR(40), p_levcod VARCHAR(200)) RETURNS VARCHAR(200) READS SQL DATA
BEGIN
  DECLARE v_base VARCHAR(200) DEFAULT IFNULL((SELECT DmLevCod FROM PartyMana WHERE DmCod = p_parent), '');
  IF p_levcod <> '' AND p_levcod LIKE CONCAT(v_base, '___') AND NOT EXISTS (SELECT 1 FROM PartyMana WHERE DmLevCod = p_levcod) THEN
    RETURN p_levcod;
  END IF;
  RETURN CONCAT(v_base, LPAD((SELECT COUNT(*) + 1 FROM PartyMana_Hiber WHERE DmParentCod = p_parent AND DmParentLev IN (0, 1)), 3, '0'));
END//
-- after a unit/organisation/person stage of the import (045 ImportEngine, by name B00|D00|A00 and TblCod):
-- the derived data of the imported row, as the party module's own saves make it
CREATE OR REPLACE PROCEDURE SYNB01_Dygl_Function(IN B00 VARCHAR(40), IN TblCod VARCHAR(20)) CALL synB01(B00)//
CREATE OR REPLACE PROCEDURE SYND01_Function(IN D00 VARCHAR(40), IN TblCod VARCHAR(20)) CALL synD01(D00)//
CREATE OR REPLACE PROCEDURE SYNA01_Function_Dygl(IN A00 VARCHAR(40), IN TblCod VARCHAR(20)) CALL synA01(A00)//
DELIMITER ;

-- ---- export/import logs (046 ExportDownLog/GetExportHistory/ClearExportDownLog and the import twins) ----
CREATE TABLE IF NOT EXISTS ExportDataLog (RecordId CHAR(36) NOT NULL DEFAULT (UUID()) PRIMARY KEY, ExportDate DATETIME(3),
  ExportDesc VARCHAR(2000), ExportDataZipPath VARCHAR(1000), ExportErrZipPath VARCHAR(1000), NodeId CHAR(36), KEY (NodeId));
CREATE TABLE IF NOT EXISTS ImportDataLog (RecordId CHAR(36) NOT NULL DEFAULT (UUID()) PRIMARY KEY, ImportDate DATETIME(3),
  ImportDesc VARCHAR(2000), ImportErrZipPath VARCHAR(1000), NodeId CHAR(36), KEY (NodeId));
CREATE TABLE IF NOT EXISTS ExportOrganID (ID CHAR(36) NOT NULL PRIMARY KEY, ExportRecordId CHAR(36), OrganID CHAR(36), KEY (ExportRecordId));
CREATE TABLE IF NOT EXISTS ImportOrganID (ID CHAR(36) NOT NULL PRIMARY KEY, ImportRecordId CHAR(36), OrganID CHAR(36), KEY (ImportRecordId));
-- the nodes below a node (the history pages list the logs of the node and of its descendants)
CREATE TABLE IF NOT EXISTS Z_Nodetree_PartyHiber (NodeID CHAR(36) NOT NULL, ParentNodeID CHAR(36) NOT NULL, PRIMARY KEY (NodeID, ParentNodeID));
-- import concurrency gate (045 ImportCurrentLog: PackageName, NodeID, UserId, ImportTime in this order)
CREATE TABLE IF NOT EXISTS DataMoveCurrentLog (PackageName VARCHAR(500) NOT NULL, NodeID CHAR(36), UserId CHAR(36), ImportTime VARCHAR(50));
CREATE TABLE IF NOT EXISTS DataImport_D01_Temp (D00 CHAR(36) NOT NULL);
-- the persons of one import batch per user (045 ImportOrgan/ImportEngine: A00, userID, NodeID, then the A01 values kept)
CREATE TABLE IF NOT EXISTS A01_DataImport_Temp (A00 CHAR(36) NOT NULL, userID VARCHAR(50), NodeID CHAR(36), BJXA0110 VARCHAR(100),
  BJXA0111 VARCHAR(100), BJXA0112 VARCHAR(100), BJXA0113 VARCHAR(100), BJXA0198 VARCHAR(100), KEY (userID));

-- ---- cadre (059): the Tables-package column lists, the person finder's derived columns, staffing import ----
CREATE TABLE IF NOT EXISTS S_INPUT_OUTPUT_XML (TBLCOD VARCHAR(50) NOT NULL, FLDCOD VARCHAR(50) NOT NULL, porder INT DEFAULT 0, PRIMARY KEY (TBLCOD, FLDCOD));
CREATE TABLE IF NOT EXISTS A01_Function (A00 CHAR(36) NOT NULL PRIMARY KEY);
ALTER TABLE A01_Function ADD COLUMN IF NOT EXISTS a02_a0215_all VARCHAR(1000), ADD COLUMN IF NOT EXISTS a05_A0501B VARCHAR(200),
  ADD COLUMN IF NOT EXISTS A01_order VARCHAR(50);
CREATE TABLE IF NOT EXISTS BatchTable (ID CHAR(36) NOT NULL PRIMARY KEY, IsDefault VARCHAR(5));
CREATE TABLE IF NOT EXISTS BZ_YN_a01 (ID CHAR(36) NOT NULL PRIMARY KEY, a00 CHAR(36), a0101 VARCHAR(100), flag VARCHAR(20),
  a0106 VARCHAR(200), state VARCHAR(20), OldRecordID CHAR(36), YNRecordID CHAR(36), BatchID CHAR(36));
-- the encrypted submission (ZENVEREXExportDown): persons held back by an audit type 1, and the attachment info sets
CREATE TABLE IF NOT EXISTS DataAudit_Type (RID CHAR(36) NOT NULL PRIMARY KEY, type VARCHAR(10), Name VARCHAR(200));
CREATE TABLE IF NOT EXISTS A01_DataAudit_BTG (RID CHAR(36) NOT NULL DEFAULT (UUID()) PRIMARY KEY, A00 CHAR(36), type CHAR(36), KEY (A00));
CREATE TABLE IF NOT EXISTS A47 (RecordID CHAR(36) NOT NULL DEFAULT (UUID()) PRIMARY KEY, A00 CHAR(36), ID INT DEFAULT 0, KEY (A00));
CREATE TABLE IF NOT EXISTS A15 (RecordID CHAR(36) NOT NULL DEFAULT (UUID()) PRIMARY KEY, A00 CHAR(36), ID INT DEFAULT 0, KEY (A00));
CREATE TABLE IF NOT EXISTS A38b (RecordID CHAR(36) NOT NULL DEFAULT (UUID()) PRIMARY KEY, A00 CHAR(36), ID INT DEFAULT 0, KEY (A00));

-- ---- table XML import (046 ImportTable: FileUpload → GetFileName → ImportSelectData) ----
-- trainings (A11, as gbxxgl.sql has it) and the columns the import writes: end date, class type (BJ069),
-- hours, days, and BJXA1120, the import's mark (the record's RecordID)
CREATE TABLE IF NOT EXISTS A11 (RecordID CHAR(36) NOT NULL DEFAULT (UUID()) PRIMARY KEY, A00 CHAR(36), ID INT DEFAULT 0, A1101 VARCHAR(500), A1104 VARCHAR(500), A1107 VARCHAR(500), A1114B VARCHAR(500), A1118B VARCHAR(500), A1131 VARCHAR(500), BJXA1109 VARCHAR(500), KEY (A00));
ALTER TABLE A11 ADD COLUMN IF NOT EXISTS A1102 VARCHAR(500), ADD COLUMN IF NOT EXISTS A1111 VARCHAR(500),
  ADD COLUMN IF NOT EXISTS BJXA1103 VARCHAR(500), ADD COLUMN IF NOT EXISTS BJXA1111 VARCHAR(500), ADD COLUMN IF NOT EXISTS BJXA1120 VARCHAR(500);
CREATE TABLE IF NOT EXISTS BJ069 (DmCod VARCHAR(20) NOT NULL PRIMARY KEY, DmCpt VARCHAR(200));
-- procedures to run after a table is imported (ImportSelectData.execProc)
CREATE TABLE IF NOT EXISTS DataMove_ImportTableProc (TableName VARCHAR(50) NOT NULL, ProcName VARCHAR(100) NOT NULL);
DELIMITER //
-- the key column of a table (ImportSelectData.GetTablePK, insert_OP_LOG)
CREATE OR REPLACE PROCEDURE sys_getPrimaryKeyByTableName(IN TableName VARCHAR(100))
  SELECT k.COLUMN_NAME FROM information_schema.KEY_COLUMN_USAGE k
   WHERE k.TABLE_SCHEMA = DATABASE() AND k.TABLE_NAME = LOWER(TableName) AND k.CONSTRAINT_NAME = 'PRIMARY' ORDER BY k.ORDINAL_POSITION LIMIT 1//
-- the references of a table, one row each: its column, the table and the column it refers to
-- (ImportSelectData.GetTableFK); a person's info set (group A in s_InfsetDefine) refers to A01 by A00
CREATE OR REPLACE PROCEDURE sys_getForeignKeyByTableName(IN TableName VARCHAR(100))
  SELECT k.COLUMN_NAME AS `外键列名`, k.REFERENCED_TABLE_NAME AS `外键继承于`, k.REFERENCED_COLUMN_NAME AS `外键继承于表的列`
    FROM information_schema.KEY_COLUMN_USAGE k
   WHERE k.TABLE_SCHEMA = DATABASE() AND k.TABLE_NAME = LOWER(TableName) AND k.REFERENCED_TABLE_NAME IS NOT NULL
  UNION
  SELECT 'A00', 'A01', 'A00' FROM s_InfsetDefine s WHERE s.TblCod = TableName AND s.GrpCod = 'A' AND s.TblCod <> 'A01'//
DELIMITER ;
-- a package person taken as a local person (UpdateA00: the package's A00 is rewritten to the local one)
CREATE TABLE IF NOT EXISTS A01_ImportRelation (ID CHAR(36) NOT NULL PRIMARY KEY, A00 CHAR(36), ImportA00 CHAR(36), Date DATETIME, KEY (A00));
-- trips abroad (A12, as gbxxgl.sql has it) and the columns the trip import (LoadFileAction2 → ImportDataNavigationAction2 → ImportDataAction2) writes
CREATE TABLE IF NOT EXISTS A12 (RecordID CHAR(36) NOT NULL DEFAULT (UUID()) PRIMARY KEY, A00 CHAR(36), ID INT DEFAULT 0, A1201 VARCHAR(500), A1237 VARCHAR(500), KEY (A00));
ALTER TABLE A12 ADD COLUMN IF NOT EXISTS A1217 VARCHAR(500), ADD COLUMN IF NOT EXISTS BJXA1212 VARCHAR(500), ADD COLUMN IF NOT EXISTS BJXA1201 VARCHAR(500);
