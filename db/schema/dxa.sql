-- DXA exchange (049 queues and message map, 030 table-change send/receive and its logs, 051 node
-- messages) and the info-set catalogue 030 builds its messages from. Guid columns are CHAR(36),
-- bit columns TINYINT(1). Runs before gbxxgl.sql, which also names the two queues.

-- ---- message queues (049 OprMessage, 030 MessageRe, 015/060 offline bags) ----
CREATE TABLE IF NOT EXISTS Z_SendQueue (
  MsgID CHAR(36) NOT NULL PRIMARY KEY, MsgOrder INT NOT NULL AUTO_INCREMENT UNIQUE, MsgType VARCHAR(10) NOT NULL,
  SourceNodeID CHAR(36) NOT NULL, PhysicalNodeID CHAR(36) NOT NULL, NodeList VARCHAR(2000) NOT NULL,
  EventType VARCHAR(200) NOT NULL DEFAULT '', MsgText LONGTEXT NOT NULL, ReceiveTime DATETIME(3) NOT NULL,
  DealTime DATETIME(3), MsgState TINYINT UNSIGNED NOT NULL DEFAULT 0, MsgVersion VARCHAR(50) NOT NULL,
  PackageID CHAR(36), BlockCount INT NOT NULL DEFAULT 0, BlockNumber INT NOT NULL DEFAULT 0,
  MsgLevel TINYINT UNSIGNED NOT NULL, SystemID INT NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS Z_ReceiveQueue LIKE Z_SendQueue;
ALTER TABLE Z_SendQueue MODIFY EventType VARCHAR(200) NOT NULL DEFAULT '';
-- offline message bags (015): the send-queue template an imported down-bag is copied through
CREATE TABLE IF NOT EXISTS Z_SendQueueTemplate LIKE Z_SendQueue;
ALTER TABLE Z_ReceiveQueue MODIFY EventType VARCHAR(200) NOT NULL DEFAULT '';

-- msgtype -> dealtype (2 web-service method, 3 plug-in "assembly,type"), read by OprMessage.ReadMsg
-- and MessageMapConfig; the rows map the message types of the plug-ins in the repo, and 030's table
-- changes (msgtype 2) to the update web service's DealData (stubs/DXAService on this site).
CREATE TABLE IF NOT EXISTS Z_MsgUpdateMapInfo (
  MsgType VARCHAR(10) NOT NULL PRIMARY KEY, DealType INT NOT NULL DEFAULT 0,
  AssemblyInfo VARCHAR(500), MethodName VARCHAR(200));
INSERT IGNORE INTO Z_MsgUpdateMapInfo (MsgType, DealType, AssemblyInfo, MethodName) VALUES
  ('2', 2, NULL, 'DealData'),
  ('3', 3, 'SolraDex.DXA.Adapter.NodeManage,SolraDex.DXA.Adapter.NodeManage.NodeUpdate', NULL),
  ('4', 3, 'SolraDex.DXA.Adapter.StatDataManage,SolraDex.DXA.Adapter.StatDataManage.DataUpdate', NULL),
  ('6', 3, 'SolraDex.DXA.Adapter.RMJSDataManage,SolraDex.DXA.Adapter.RMJSDataManage.DataUpdate', NULL),
  ('7', 3, 'SolraDex.DXA.Adapter.GWYDataManage,SolraDex.DXA.Adapter.GWYDataManage.DataUpdate', NULL);

-- this database's physical node (every queued message carries it) and its central-node (DXS)
-- address: registered with the central exchange stand-in on this site (stubs/DXAService)
CREATE TABLE IF NOT EXISTS Z_LocalNode (NodeID CHAR(36) NOT NULL, ServerUrl VARCHAR(500), IsRegiste VARCHAR(10));
INSERT INTO Z_LocalNode (NodeID, ServerUrl, IsRegiste)
  SELECT '66666666-6666-6666-6666-666666666666', 'http://127.0.0.1:8080/dxa/DXAService.asmx', '1' FROM DUAL WHERE NOT EXISTS (SELECT * FROM Z_LocalNode);
UPDATE Z_LocalNode SET ServerUrl = 'http://127.0.0.1:8080/dxa/DXAService.asmx', IsRegiste = '1' WHERE ServerUrl = '';

-- ---- 030 send logs and party-sync switch ----
CREATE TABLE IF NOT EXISTS Z_SendInfo (
  ID CHAR(36) NOT NULL PRIMARY KEY, TblKey LONGTEXT, TblCod VARCHAR(50), TblGrp VARCHAR(10), OperateType INT,
  Procedures VARCHAR(2000), SystemID INT, NodeID CHAR(36), UpdateTime DATETIME(3), MsgState INT);
CREATE TABLE IF NOT EXISTS Z_SendInfosLog (
  ID INT NOT NULL, NodeID CHAR(36), `Month` DATETIME(3), PesonsCount INT DEFAULT 0, OrgsCount INT DEFAULT 0,
  UnitCount INT DEFAULT 0, SystemID INT, SystemName VARCHAR(100));
CREATE TABLE IF NOT EXISTS Z_InfoReportLog (
  ID INT NOT NULL, PersonCount INT, OrgCount INT, UnitCount INT, ReportTime DATETIME(3), ReportPersonType VARCHAR(50),
  IsIncludeSubNode VARCHAR(10), SystemID INT, NodeID CHAR(36), NodeName VARCHAR(200), UserName VARCHAR(100));
CREATE TABLE IF NOT EXISTS Z_NodeTree_PartySyn (NodeID CHAR(36) NOT NULL PRIMARY KEY, NotSyn TINYINT(1) DEFAULT 0);

-- ---- info-set catalogue: which tables exist, their set (GrpCod A person, B unit, D party
-- organisation, ...) and fields (FldTyp C text, I int, D/R number, T date, B bit, G guid, M memo) ----
CREATE TABLE IF NOT EXISTS s_InfsetDefine (
  TblCod VARCHAR(50) NOT NULL PRIMARY KEY, TableDsc VARCHAR(200), GrpCod VARCHAR(10),
  IsSingleRecord TINYINT(1) NOT NULL DEFAULT 0, TableProp TINYINT UNSIGNED DEFAULT 0,
  IsCanDel TINYINT(1) NOT NULL DEFAULT 0, IsUseCnt SMALLINT DEFAULT 0);
CREATE TABLE IF NOT EXISTS s_FieldsDefine (
  ID CHAR(36) NOT NULL PRIMARY KEY, TblCod VARCHAR(50) NOT NULL, FldCod VARCHAR(50) NOT NULL, FldCpt VARCHAR(100),
  FldTyp VARCHAR(5), FieldLength SMALLINT DEFAULT 0, DmGrp VARCHAR(50), IsPrim TINYINT(1) DEFAULT 0,
  IsMust TINYINT UNSIGNED DEFAULT 0, IsPass TINYINT UNSIGNED DEFAULT 0, IsHaveCode TINYINT(1) DEFAULT 0,
  FieldDsc VARCHAR(500), DefaultValue VARCHAR(200), UserDefault TINYINT(1) DEFAULT 0, QryEnable TINYINT(1) DEFAULT 1,
  EditEnable TINYINT(1) DEFAULT 1, `ReadOnly` TINYINT UNSIGNED DEFAULT 0, DisplayWidth INT DEFAULT 0,
  IsCanDel TINYINT(1) DEFAULT 0, CdtType VARCHAR(50), CdtVal1 VARCHAR(200), CdtVal2 VARCHAR(200),
  CdtErrInf VARCHAR(200), UseCnt TINYINT(1) DEFAULT 0, UserFntEnable TINYINT(1) DEFAULT 0, UserFnt VARCHAR(200),
  HelpInfo VARCHAR(500), DefaultCode VARCHAR(50), fdorder INT DEFAULT 0, KEY (TblCod));

-- ---- 063 young-cadre sync log (061 NianQingGanBuAction writes a row, MessageEntity sets its state) ----
CREATE TABLE IF NOT EXISTS LOG_DataMove (
  RID CHAR(36) NOT NULL PRIMARY KEY, UpdateTime DATETIME(3), A00_SG CHAR(36), A00_QY CHAR(36),
  IsUpdate VARCHAR(5), IsSuccess VARCHAR(5), `Type` VARCHAR(10), LogContent LONGTEXT, KEY (A00_SG), KEY (A00_QY));
