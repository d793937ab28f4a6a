-- Statistics module seed: one catalog (年度) with a group and a template of one 2x2 area, the root
-- node's period for system 2015 (current in Stat_RptNodeState), a top unit and one lower unit that
-- report that template in that period, the catalog's data tables, and the main-page entry.
INSERT IGNORE INTO Stat_RptCatalog (Cid, SystemId, Name, Description, RptStyle, StartTime, EndTime, OrderId) VALUES
  ('5ca70000-0000-4000-8000-0000000000c1', 2015, '2026', '2026年度统计', '1', '2026-01-01', '2026-12-31', 1);
INSERT IGNORE INTO Stat_RptGroups (Gid, Name, Description, GrpType, Cmpodr) VALUES
  ('5ca70000-0000-4000-8000-0000000000a1', '基本情况', '基本情况套表', '1', '1');
INSERT IGNORE INTO Stat_RptGroupsCatalog_R (ID, Cid, Gid) VALUES
  ('5ca70000-0000-4000-8000-000000000ca1', '5ca70000-0000-4000-8000-0000000000c1', '5ca70000-0000-4000-8000-0000000000a1');
INSERT IGNORE INTO Stat_RptTemplates (Tid, Gid, Name, Description, Createdate, Updatedate, CrtDataTyp, Compt, Cmpodr, JoinId, PrnState) VALUES
  ('5ca70000-0000-4000-8000-0000000000b1', '5ca70000-0000-4000-8000-0000000000a1', '人员情况表', '表1', '2026-01-01', '2026-01-01', 0, '', '1', 0, 0);
INSERT IGNORE INTO Stat_RptAreaDfn (Tid, RelRid, Caption, ShId, TitleAbsRow, TitleAbsCol, AbsRow, AbsCol, RelRow, RelCol, RowNum, ColNum, ExtendType, OrderId) VALUES
  ('5ca70000-0000-4000-8000-0000000000b1', 1, '表体', 0, 2, 1, 3, 2, 1, 1, 2, 2, 0, 1);
INSERT IGNORE INTO Stat_RptNodePeriods (Pid, SystemID, NodeId, Description, OrderID) VALUES
  ('5ca70000-0000-4000-8000-0000000000d1', 2015, '5d877897-fd3e-44ac-9096-d3fa9a948ca7', '2026年', 1);
INSERT IGNORE INTO Stat_RptPeriodsCatalog_R (Pid, Cid, CidDesc, StartTime, EndTime) VALUES
  ('5ca70000-0000-4000-8000-0000000000d1', '5ca70000-0000-4000-8000-0000000000c1', '2026', '2026-01-01', '2026-12-31');
INSERT IGNORE INTO Stat_RptNodeState (SystemID, NodeId, Pid) VALUES
  (2015, '5d877897-fd3e-44ac-9096-d3fa9a948ca7', '5ca70000-0000-4000-8000-0000000000d1');
INSERT IGNORE INTO Stat_RptUnits (Uid, Uorder, Name, RptName, UnitType) VALUES
  ('5ca70000-0000-4000-8000-0000000000e1', 1, '本级单位', '本级单位', 0),
  ('5ca70000-0000-4000-8000-0000000000e2', 2, '下级单位', '下级单位', 0);
INSERT IGNORE INTO Stat_RptUnits_Hiber (DmCod, DmParentCod, DmParentLev) VALUES
  ('5ca70000-0000-4000-8000-0000000000e1', '00000000-0000-0000-0000-000000000000', 0),
  ('5ca70000-0000-4000-8000-0000000000e2', '5ca70000-0000-4000-8000-0000000000e1', 1);
INSERT IGNORE INTO Stat_RptUnits_Periods_R (Uid, Pid, NodeID) VALUES
  ('5ca70000-0000-4000-8000-0000000000e1', '5ca70000-0000-4000-8000-0000000000d1', '5d877897-fd3e-44ac-9096-d3fa9a948ca7'),
  ('5ca70000-0000-4000-8000-0000000000e2', '5ca70000-0000-4000-8000-0000000000d1', '5d877897-fd3e-44ac-9096-d3fa9a948ca7');
INSERT IGNORE INTO Stat_RptUnitRptRelate (Uid, Cid, Gid, Tid, OrderId) VALUES
  ('5ca70000-0000-4000-8000-0000000000e1', '5ca70000-0000-4000-8000-0000000000c1', '5ca70000-0000-4000-8000-0000000000a1', '5ca70000-0000-4000-8000-0000000000b1', 1),
  ('5ca70000-0000-4000-8000-0000000000e2', '5ca70000-0000-4000-8000-0000000000c1', '5ca70000-0000-4000-8000-0000000000a1', '5ca70000-0000-4000-8000-0000000000b1', 1);
INSERT IGNORE INTO Z_Node_PartyStat_R (NodeID, ParentID) VALUES
  ('5d877897-fd3e-44ac-9096-d3fa9a948ca7', '00000000-0000-0000-0000-000000000000');
CALL Stat_Create_RptUserDataTbl_CID('5ca70000-0000-4000-8000-0000000000c1');
INSERT IGNORE INTO JB_SystemID (SystemID, SystemName) VALUES (2015, '统计报表');
-- check scopes (CheckUtil: 1 rows, 2 columns, 3 rows and columns, 4 between tables)
INSERT IGNORE INTO Stat_RptCheckScope (ScopeId, ScopeDesc) VALUES ('1', '行校核'), ('2', '列校核'), ('3', '行列校核'), ('4', '表间校核');
-- confirmations of a cell's feedback (FeedBackConfirm reads DmType 1)
INSERT IGNORE INTO Stat_RptFeedbackCmdInfo (DmCod, DmCpt, DmType) VALUES ('1', '数据无误', 1), ('2', '数据已修改', 1);
INSERT IGNORE INTO S_Portal_Page_Define (PageID, PageName, Description, Porder) VALUES
  ('5ca70000-0000-4000-8000-0000000000f1', '统计报表', '/stat/statIndex.do?SystemId=2015', 50);
