-- Seed of the report part: its main-page entry, the constants its jobs read (photo path and size),
-- and the one report type the cadre work report (GBGZ) job fills from template zaldetor/PersonInfo.
INSERT IGNORE INTO S_Portal_Page_Define (PageID, PageName, Description, Porder) VALUES
  ('5a0c0003-0000-4000-8000-000000000001', '报表输出', '/report/HomeAction.do', 30);
INSERT IGNORE INTO s_Constant (CName, CValue, CDscp) VALUES
  ('ZHAOPIAN_PATH', '/modules/report/photo/', '照片路径'),
  ('PICTURE_WIDTH', '80', '照片宽度'),
  ('PICTURE_HEIGHT', '100', '照片高度');
INSERT IGNORE INTO jb020 (dmcod, dmcpt, reportName, jb019dmcod) VALUES ('1', '干部工作报告', 'PersonInfo', '1');
