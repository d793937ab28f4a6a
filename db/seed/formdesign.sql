-- Form design: the column 037 CommonDAO reads from the input templates (user.sql creates the
-- table; seeds run after every schema file): SynName, the procedure a template's form runs after
-- a save or delete, looked up by s_Input_Template.URL.
ALTER TABLE s_Input_Template ADD COLUMN IF NOT EXISTS SynName VARCHAR(100);

-- The person info set A01 (single record per person, group A): 030 NodeRule, run by 037 after a
-- photo upload, looks its layout up here.
INSERT IGNORE INTO s_InfsetDefine (TblCod, TableDsc, GrpCod, IsSingleRecord) VALUES ('A01', '人员基本信息', 'A', 1);

-- Main-page entries of form design and system customisation.
INSERT IGNORE INTO S_Portal_Page_Define (PageID, PageName, Description, Porder) VALUES
  ('f0d50001-0000-4000-8000-000000000001', '表单设计', '/formdesign/BaseAction.do', 40),
  ('f0d50001-0000-4000-8000-000000000002', '系统定制', '/xtdz/DBTableAction.do', 41);
