-- Party statistics analysis: the statistics tables it reads (created only if missing), one analysis
-- table compared over three years, and the main-page entry.
CREATE TABLE IF NOT EXISTS Stat_RptCatalog (Cid CHAR(36) NOT NULL PRIMARY KEY);
ALTER TABLE Stat_RptCatalog ADD COLUMN IF NOT EXISTS SystemID INT, ADD COLUMN IF NOT EXISTS Name VARCHAR(200),
  ADD COLUMN IF NOT EXISTS Description VARCHAR(500), ADD COLUMN IF NOT EXISTS OrderID INT DEFAULT 0;
CREATE TABLE IF NOT EXISTS Stat_RptUnits (Uid CHAR(36) NOT NULL PRIMARY KEY);
ALTER TABLE Stat_RptUnits ADD COLUMN IF NOT EXISTS Name VARCHAR(200);
CREATE TABLE IF NOT EXISTS Stat_RptGrpUnits_Hiber (DmCod CHAR(36) NOT NULL, DmParentCod CHAR(36) NOT NULL, DmParentLev INT NOT NULL DEFAULT 0,
  PRIMARY KEY (DmCod, DmParentCod));
CREATE TABLE IF NOT EXISTS Stat_RptUnits_Periods_R (Uid CHAR(36) NOT NULL, Pid CHAR(36) NOT NULL, PRIMARY KEY (Uid, Pid));
CREATE TABLE IF NOT EXISTS Stat_RptNodePeriods (Pid CHAR(36) NOT NULL PRIMARY KEY);
ALTER TABLE Stat_RptNodePeriods ADD COLUMN IF NOT EXISTS NodeID CHAR(36);
CREATE TABLE IF NOT EXISTS Stat_RptPeriodsCatalog_R (Pid CHAR(36) NOT NULL, Cid CHAR(36) NOT NULL, PRIMARY KEY (Pid, Cid));
INSERT IGNORE INTO Analysis_Table (TableID, TableName, Years) VALUES ('a0a1a000-0000-4000-8000-000000000001', '党员队伍情况三年对比', 3);
INSERT IGNORE INTO S_Portal_Page_Define (PageID, PageName, Description, Porder) VALUES
  ('5d0c0015-0000-4000-8000-000000000003', '党内统计分析', '/dyanalysis/BaseAction.do', 42);
