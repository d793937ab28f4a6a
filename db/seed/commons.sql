-- Main-page entries of the log browser and the commons pages.
INSERT IGNORE INTO S_Portal_Page_Define (PageID, PageName, Description, Porder) VALUES
  ('5a0c0002-0000-4000-8000-000000000001', '系统日志', '/dblog/ListBAP_OP_LOGAction.do', 23),
  ('5a0c0002-0000-4000-8000-000000000002', '公共查询', '/commons/BaseAction.do', 24);
