-- Form design (024/037) and system customisation (014/026): tables and the procedure their code
-- uses, columns as the code reads and writes them. Guid columns are CHAR(36). Tables other modules
-- share (A01, A02_Function) are created only if missing and then get the columns read here.
-- s_FieldsDefine (dxa.sql), s_Constant (core.sql) and s_Input_Template (user.sql) come from their
-- owners; s_Input_Template.SynName is added in db/seed/formdesign.sql, which runs after user.sql.

-- ---- persons, as 024 UploadPicAction and MakeOverPersonInfo read them ----
CREATE TABLE IF NOT EXISTS A01 (A00 CHAR(36) NOT NULL PRIMARY KEY);
ALTER TABLE A01 ADD COLUMN IF NOT EXISTS A0101 VARCHAR(100), ADD COLUMN IF NOT EXISTS A0104 VARCHAR(10),
  ADD COLUMN IF NOT EXISTS BJXA0106 VARCHAR(200);
CREATE TABLE IF NOT EXISTS A02_Function (RecordID CHAR(36) NOT NULL PRIMARY KEY);
ALTER TABLE A02_Function ADD COLUMN IF NOT EXISTS A00 CHAR(36), ADD COLUMN IF NOT EXISTS A0201B VARCHAR(50),
  ADD COLUMN IF NOT EXISTS A02_Order VARCHAR(50), ADD KEY IF NOT EXISTS A02_Function_A00 (A00);
-- person-to-node links (037 CommonDAO writes them; 030 NodeRule reads them when a photo changes); pk is SQL Server's
-- bit (the node that created the member), read as "True"/"False"
CREATE TABLE IF NOT EXISTS A01_Node_R (A00 CHAR(36) NOT NULL, NodeID CHAR(36) NOT NULL, pk TINYINT(1), PRIMARY KEY (A00, NodeID));
ALTER TABLE A01_Node_R MODIFY pk TINYINT(1);

-- ---- daily-report customisation (014 models; 026 OutDingZhiInfo, inputDingZhiInfo, genAutoData) ----
CREATE TABLE IF NOT EXISTS Daily_RptTemplates (
  Tid CHAR(36) NOT NULL PRIMARY KEY, Gid CHAR(36), Name VARCHAR(200), Description VARCHAR(500),
  Createdate DATETIME(3), Updatedate DATETIME(3), CrtDataTyp INT DEFAULT 0, Compt LONGTEXT, Cmpodr VARCHAR(50),
  JoinId INT DEFAULT 0, PrnDailye INT DEFAULT 0, MainTable VARCHAR(50), MainColumn VARCHAR(50), ViewName VARCHAR(100),
  TempTableName VARCHAR(100), SpName VARCHAR(100), SqlView LONGTEXT, `Type` INT DEFAULT 0, UserID VARCHAR(50));
CREATE TABLE IF NOT EXISTS Daily_RptTemplate_Files (FileId CHAR(36) NOT NULL PRIMARY KEY, FileName VARCHAR(200));
CREATE TABLE IF NOT EXISTS Daily_RptAreaDfn (
  Tid CHAR(36) NOT NULL, RelRid INT NOT NULL, RID CHAR(36), Caption VARCHAR(200), ShId INT DEFAULT 0,
  TitleAbsRow INT DEFAULT 0, TitleAbsCol INT DEFAULT 0, AbsRow INT DEFAULT 0, AbsCol INT DEFAULT 0, RelRow INT DEFAULT 0,
  RelCol INT DEFAULT 0, RowNum INT DEFAULT 0, ColNum INT DEFAULT 0, ExtendType INT DEFAULT 0, OrderId INT DEFAULT 0,
  PRIMARY KEY (Tid, RelRid));
CREATE TABLE IF NOT EXISTS Daily_RptRCDfn (
  ConditionID CHAR(36) NOT NULL PRIMARY KEY, Tid CHAR(36), RelRid INT DEFAULT 0, RowID INT DEFAULT 0, ColID INT DEFAULT 0,
  POrder INT DEFAULT 0, TblCod VARCHAR(50), TblCpt VARCHAR(100), FldCod VARCHAR(50), FldCpt VARCHAR(100), CdtStr VARCHAR(2000),
  CdtDesc VARCHAR(2000), Logic VARCHAR(10), Brackets VARCHAR(10), SqlDesc VARCHAR(2000), SqlTyp INT DEFAULT 0,
  FldTjFnt VARCHAR(20), FldTjFntDsc VARCHAR(50), IsSql INT DEFAULT 0, IsCrossArea INT DEFAULT 0, IsParam INT DEFAULT 0,
  KEY (Tid));
CREATE TABLE IF NOT EXISTS Daily_RptRecordDefine (
  ID CHAR(36) NOT NULL PRIMARY KEY, SystemID VARCHAR(20), RID CHAR(36), SrcTblCod VARCHAR(50), SrcTblCpt VARCHAR(100),
  DesTblCod VARCHAR(50), DesTblCpt VARCHAR(100), SrcFldCod VARCHAR(50), SrcFldCpt VARCHAR(100), DesFldCod VARCHAR(50),
  DesFldCpt VARCHAR(100), JoinType VARCHAR(20), JoinStr VARCHAR(2000), JoinDesc VARCHAR(2000), POrder INT DEFAULT 0);
CREATE TABLE IF NOT EXISTS Daily_RptRecordSet (
  ID CHAR(36) NOT NULL PRIMARY KEY, Tid CHAR(36), Name VARCHAR(200), `Desc` VARCHAR(500), `SQL` LONGTEXT, `Type` VARCHAR(50),
  TblCod VARCHAR(50), TblCpt VARCHAR(100), FldCod VARCHAR(50), FldCpt VARCHAR(100), KEY (Tid));
CREATE TABLE IF NOT EXISTS Daily_RptRecordInterface (
  ID CHAR(36) NOT NULL PRIMARY KEY, Name VARCHAR(200), `Desc` VARCHAR(500), Content LONGTEXT);
CREATE TABLE IF NOT EXISTS Daily_RptRecordInterface_R (
  ID CHAR(36) NOT NULL PRIMARY KEY, RecordSetID CHAR(36), InterfaceID CHAR(36));
CREATE TABLE IF NOT EXISTS Daily_RptGroups (
  Gid CHAR(36) NOT NULL PRIMARY KEY, Name VARCHAR(200), Description VARCHAR(500), GrpType VARCHAR(50), Cmpodr VARCHAR(50));
CREATE TABLE IF NOT EXISTS Daily_RptCellSQL (
  ID CHAR(36) NOT NULL PRIMARY KEY, Tid CHAR(36), RelRid INT DEFAULT 0, RowID INT DEFAULT 0, ColID INT DEFAULT 0,
  `SQL` LONGTEXT, SQL1 LONGTEXT, SQL2 LONGTEXT, SQL3 LONGTEXT, SQL4 LONGTEXT, SQL5 LONGTEXT, KEY (Tid));
CREATE TABLE IF NOT EXISTS Daily_RptAutoCellSQL (
  ID CHAR(36) NOT NULL PRIMARY KEY, Tid CHAR(36), RelRid INT DEFAULT 0, RowID INT DEFAULT 0, ColID INT DEFAULT 0,
  `SQL` LONGTEXT, KEY (Tid));
CREATE TABLE IF NOT EXISTS Daily_RptReSqlSelect (ID CHAR(36) NOT NULL PRIMARY KEY, Name VARCHAR(200), `SQL` LONGTEXT);
CREATE TABLE IF NOT EXISTS Daily_RptTemplates_Type (ID INT NOT NULL PRIMARY KEY, Name VARCHAR(100));
CREATE TABLE IF NOT EXISTS Daily_RptAutoTitleDfn (
  QID CHAR(36) NOT NULL PRIMARY KEY, Tid CHAR(36), Name VARCHAR(200), QDesc VARCHAR(500), CdtFld VARCHAR(50),
  CdtFldCpt VARCHAR(100), TitleFld VARCHAR(50), TitleFldCpt VARCHAR(100), PramList VARCHAR(500), PramListCpt VARCHAR(500),
  QSql LONGTEXT, AutoCdtSql LONGTEXT, AutoCdtTbl VARCHAR(50), AutoCdtFld VARCHAR(50), KEY (Tid));
CREATE TABLE IF NOT EXISTS Daily_RptAutoTitle (
  TitleID CHAR(36) NOT NULL PRIMARY KEY, QID CHAR(36), Tid CHAR(36), User_ID VARCHAR(50), ParmValue VARCHAR(500),
  RelRid INT DEFAULT 0, RowOrColID INT DEFAULT 0, Title VARCHAR(500), KEY (Tid));
-- genAutoData's parameter names and values, paired by OrderID (inserted positionally)
CREATE TABLE IF NOT EXISTS Daily_RptPramList (Pram VARCHAR(100), OrderID VARCHAR(10));
CREATE TABLE IF NOT EXISTS Daily_RptPramValue (PramValue VARCHAR(500), OrderID VARCHAR(10));

DELIMITER //
-- exec Daily_Create_RptUserDataTbl_TID '<tid>' (026 inputDingZhiInfo, per imported template): the
-- template's data table [Daily_RptData<tid>], as 026 genAutoData and 020 read and write it.
CREATE OR REPLACE PROCEDURE Daily_Create_RptUserDataTbl_TID(IN tid VARCHAR(36))
BEGIN
  SET @ddl = CONCAT('CREATE TABLE IF NOT EXISTS `Daily_RptData', REPLACE(tid, '`', ''), '` (',
    'DataID CHAR(36) NOT NULL PRIMARY KEY, User_ID VARCHAR(50), UID VARCHAR(50), Qid CHAR(36), ParmValue VARCHAR(500), ',
    'ParamValue VARCHAR(500), RelRid INT DEFAULT 0, RowID INT DEFAULT 0, ColID INT DEFAULT 0, Val DECIMAL(18,4), v_Type INT DEFAULT 0)');
  PREPARE s FROM @ddl;
  EXECUTE s;
  DEALLOCATE PREPARE s;
END //
DELIMITER ;
