-- Party-member information management: the D01 sync procedure entry (system 2000), code-table rows, the main-page entry.
INSERT INTO s_ProduceList (ProduceID, TblName, PName) SELECT v.id, v.tbl, v.pname FROM
  (SELECT 'DYGL_D01' id, 'D01' tbl, 'synD01' pname UNION ALL SELECT 'DYGL_B01', 'B01', 'synB01') v
  WHERE NOT EXISTS (SELECT 1 FROM s_ProduceList p WHERE p.ProduceID = v.id);
INSERT INTO JB_SystemID_ProduceList_R (SystemID, ProduceID) SELECT '2000', p.ProduceID FROM s_ProduceList p
  WHERE p.ProduceID LIKE 'DYGL\_%' AND NOT EXISTS (SELECT 1 FROM JB_SystemID_ProduceList_R r WHERE r.SystemID = '2000' AND r.ProduceID = p.ProduceID);
-- the info sets this module writes (030 NodeRule/Tbl reads the set and whether it is single-record)
INSERT IGNORE INTO s_InfsetDefine (TblCod, TableDsc, GrpCod, IsSingleRecord) VALUES
  ('A01', '人员基本信息', 'A', 1), ('A06', '专业技术职务', 'A', 0), ('A37', '通讯信息', 'A', 0), ('A39', '减少信息', 'A', 0),
  ('C01', '入党申请与发展', 'C', 0), ('C02', '党员减少', 'C', 0), ('C03', '组织关系转接', 'C', 0), ('C04', '党费缴纳', 'C', 0),
  ('C05', '党内职务', 'C', 0), ('BJJA08', '奖惩情况', 'A', 0), ('BJJA11', '培训情况', 'A', 0), ('BJJA16', '流动党员', 'A', 0),
  ('BJJA95', '流出情况', 'A', 0), ('BJJA98', '流入情况', 'A', 0), ('BJJA99', '党费基数', 'A', 0),
  ('B01', '单位基本信息', 'B', 1), ('B04', '单位补充信息', 'B', 0),
  ('D01', '党组织基本信息', 'D', 1), ('D03', '党组织届次', 'D', 0), ('D09', '党组织奖惩', 'D', 0), ('D10', '党组织生活小组', 'D', 0),
  ('BJJD12', '组织生活', 'D', 0);
-- whether saves are also sent to the cadre data platform (no platform here: 0)
INSERT IGNORE INTO s_Constant (CName, CValue, CDscp) VALUES ('iszis', '0', '是否上传干部信息平台');
-- organisation categories (D0121) and the posts the leadership lists read (C0504)
INSERT IGNORE INTO ZB62 (DmCod, DmCpt) VALUES ('611', '党委'), ('621', '党总支'), ('631', '党支部'), ('632', '联合党支部');
INSERT IGNORE INTO KZ27 (DmCod, DmCpt) VALUES ('H001', '书记'), ('H003', '副书记');
INSERT IGNORE INTO GB22611 (DmCod, DmCpt) VALUES ('1', '男'), ('2', '女');
-- the combined query's template type and one template (GudingQuery lists types whose CodeValue starts dyxxgl_query_template_)
INSERT IGNORE INTO BAP_CT_QUERY_TEMPLATE_TYPE (CodeID, CodeName, Description, CodeValue, PIndex, ParentID, PUB_STATUS, SystemID) VALUES
  ('d7000000-0000-4000-8000-000000000001', '党员常用查询', '党员信息管理', 'dyxxgl_query_template_1', 1, 'd7000000-0000-4000-8000-000000000001', 1, 2000);
INSERT IGNORE INTO BAP_QUERY_TEMPLATE (TemplateID, TemplateName, Template_Desc, TemplateSQL, MainTable, MainField, TypeID, PIndex, IsAdvanced) VALUES
  ('d7000000-0000-4000-8000-000000000011', '全部党员', '人员类别为党员', 'select A01.A00 from A01 where A01.BJXA0111 = ''P1''', 'A01', 'A00',
   'd7000000-0000-4000-8000-000000000001', 1, 0);
-- main-page entry of the module
INSERT IGNORE INTO S_Portal_Page_Define (PageID, PageName, Description, Porder) VALUES
  ('5d0c0022-0000-4000-8000-000000000001', '党员信息管理', '/dyxxgl/Manage/Organ/ToOrganBrowse.do', 22);
