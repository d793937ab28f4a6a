-- Seed of the report part: its main-page entry, the constants its jobs read (photo path and size),
-- and the one report type the cadre work report (GBGZ) job fills from template zaldetor/PersonInfo.
INSERT IGNORE INTO S_Portal_Page_Define (PageID, PageName, Description, Porder) VALUES
  ('5a0c0003-0000-4000-8000-000000000001', '报表输出', '/report/HomeAction.do', 30);
INSERT IGNORE INTO s_Constant (CName, CValue, CDscp) VALUES
  ('ZHAOPIAN_PATH', '/modules/report/photo/', '照片路径'),
  ('PICTURE_WIDTH', '80', '照片宽度'),
  ('PICTURE_HEIGHT', '100', '照片高度');
INSERT IGNORE INTO jb020 (dmcod, dmcpt, reportName, jb019dmcod) VALUES ('1', '干部工作报告', 'PersonInfo', '1');
-- the year the Cell-control entry form offers (2005) and its year tables (…Y05)
INSERT IGNORE INTO rptyears (Yid, caption) VALUES ('05', '2005');
-- half-year (BJ051) and information-state (BJ106) codes of the half-year income roster
INSERT IGNORE INTO BJ051 (DmCod, DmCpt) VALUES ('1', '上半年'), ('2', '下半年');
INSERT IGNORE INTO BJ106 (DmCod, DmCpt) VALUES ('0', '未上报'), ('1', '已上报');
