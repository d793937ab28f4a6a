-- Party statistics analysis (027/041): analysis tables and units, and the procedure GetZhibiaoAction
-- runs. Guid columns are CHAR(36). The statistics catalogs, units and periods they are read against
-- belong to the statistics part; db/seed/dyanalysis.sql (run after every schema file) creates them
-- only if missing and adds the columns read here.
CREATE TABLE IF NOT EXISTS Analysis_Table (TableID CHAR(36) NOT NULL PRIMARY KEY, TableName VARCHAR(200), Years INT NOT NULL DEFAULT 1);
CREATE TABLE IF NOT EXISTS Analysis_Units (A_Uid CHAR(36) NOT NULL PRIMARY KEY);
CREATE TABLE IF NOT EXISTS Analysis_Stat_Units_R (A_Uid CHAR(36) NOT NULL, Uid CHAR(36) NOT NULL, Cid CHAR(36) NOT NULL, PRIMARY KEY (A_Uid, Cid, Uid));

DELIMITER //
-- Relates each analysis unit to the statistics unit of the same name in every catalog of the system
-- that the node has a period of (the relation GetPartyUrlOfCidUidAction reads with bnorbi=1).
CREATE OR REPLACE PROCEDURE Analysis_GetData_From_StatRptData(p_systemid VARCHAR(10), p_nodeid VARCHAR(40))
BEGIN
  DELETE r FROM Analysis_Stat_Units_R r JOIN Stat_RptCatalog c ON c.Cid = r.Cid
    JOIN Stat_RptPeriodsCatalog_R pc ON pc.Cid = c.Cid JOIN Stat_RptNodePeriods np ON np.Pid = pc.Pid
    WHERE c.SystemID = p_systemid AND np.NodeID = p_nodeid;
  INSERT IGNORE INTO Analysis_Stat_Units_R (A_Uid, Uid, Cid)
  SELECT a.A_Uid, u.Uid, c.Cid FROM Analysis_Units a
    JOIN Stat_RptUnits src ON src.Uid = a.A_Uid JOIN Stat_RptUnits u ON u.Name = src.Name
    JOIN Stat_RptUnits_Periods_R up ON up.Uid = u.Uid JOIN Stat_RptNodePeriods np ON np.Pid = up.Pid AND np.NodeID = p_nodeid
    JOIN Stat_RptPeriodsCatalog_R pc ON pc.Pid = np.Pid JOIN Stat_RptCatalog c ON c.Cid = pc.Cid AND c.SystemID = p_systemid;
END//
DELIMITER ;
