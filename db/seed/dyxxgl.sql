-- Party-member information management: the D01/B01/A01/C04 sync procedure entries (system 2000), code-table rows, the main-page entry.
INSERT INTO s_ProduceList (ProduceID, TblName, PName) SELECT v.id, v.tbl, v.pname FROM
  (SELECT 'DYGL_D01' id, 'D01' tbl, 'synD01' pname UNION ALL SELECT 'DYGL_B01', 'B01', 'synB01' UNION ALL SELECT 'DYGL_A01', 'A01', 'synA01'
   UNION ALL SELECT 'DYGL_C04', 'C04', 'SYNC04') v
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
REPLACE INTO BAP_QUERY_TEMPLATE (TemplateID, TemplateName, Template_Desc, TemplateSQL, MainTable, MainField, WhereSQL, JoinSQL, GroupId, TypeID, PIndex, IsAdvanced) VALUES
  ('d7000000-0000-4000-8000-000000000011', '全部党员', '人员类别为党员', 'select A01.A00 from A01 where A01.BJXA0111 = ''P1''', 'A01', 'A00',
   'A01.BJXA0111 = ''P1''', '', 'A', 'd7000000-0000-4000-8000-000000000001', 1, 0);
-- its list (display template), listed under the type (BAP_Query_Template_Group_R, s_scheme_resource)
INSERT IGNORE INTO BAP_QUERY_DISPLAY_TEMPLATE (DisplayTemplateID, DisplayTemplateName, SqlSelect, SqlJoin, SqlWhere, SqlOrderBy, KeyCount, GroupId) VALUES
  ('d7000000-0000-4000-8000-000000000021', '党员名单', 'select A01.A00, A01.A0101 from A01', '', '', 'order by A01.A0101', 1, 'A');
INSERT IGNORE INTO BAP_QUERY_DISPLAY_COLUMNS (ColumnId, DisplayTemplateId, ColumnName, DataType, TblCod, FldCod, ColumnSource, PIndex, IsVisible, IsFilter) VALUES
  ('d7000000-0000-4000-8000-000000000022', 'd7000000-0000-4000-8000-000000000021', 'A00', 'C', 'A01', 'A00', 'A01.A00', 1, 0, 0),
  ('d7000000-0000-4000-8000-000000000023', 'd7000000-0000-4000-8000-000000000021', '姓名', 'C', 'A01', 'A0101', 'A01.A0101', 2, 1, 1);
INSERT IGNORE INTO BAP_QUERY_TEMPLATE_RELATION (RelationID, TemplateID, DisplayTemplateID, IsDefault) VALUES
  ('d7000000-0000-4000-8000-000000000031', 'd7000000-0000-4000-8000-000000000011', 'd7000000-0000-4000-8000-000000000021', 1);
-- what it may list (QueryDataList lists nothing of a template without its limit)
INSERT IGNORE INTO BAP_Role_QueryTemplate_Limit (TemplateID, `Limit`) VALUES ('d7000000-0000-4000-8000-000000000011', 'select A01.A00 from A01');
-- and under the person ranges (dyxxgl_query_template_3) a review or a query starts from
INSERT IGNORE INTO BAP_CT_QUERY_TEMPLATE_TYPE (CodeID, CodeName, Description, CodeValue, PIndex, ParentID, PUB_STATUS, SystemID) VALUES
  ('d7000000-0000-4000-8000-000000000004', '人员范围', '党员信息管理', 'dyxxgl_query_template_3', 4, 'd7000000-0000-4000-8000-000000000004', 1, 2000);
INSERT INTO BAP_Query_Template_Group_R (QueryTemplateID, GroupID) SELECT 'd7000000-0000-4000-8000-000000000011', v.g FROM
  (SELECT 'd7000000-0000-4000-8000-000000000001' g UNION ALL SELECT 'd7000000-0000-4000-8000-000000000004') v
  WHERE NOT EXISTS (SELECT 1 FROM BAP_Query_Template_Group_R WHERE QueryTemplateID = 'd7000000-0000-4000-8000-000000000011' AND GroupID = v.g);
INSERT IGNORE INTO s_scheme_resource (ID, Name, TYPE, Value1) VALUES ('d7000000-0000-4000-8000-000000000011', '全部党员', '0004', 'd7000000-0000-4000-8000-000000000011');
-- main-page entry of the module
INSERT IGNORE INTO S_Portal_Page_Define (PageID, PageName, Description, Porder) VALUES
  ('5d0c0022-0000-4000-8000-000000000001', '党员信息管理', '/dyxxgl/Manage/Organ/ToOrganBrowse.do', 22);
-- batch edit (PLWH): sex of a member may be set for several at once
INSERT IGNORE INTO s_FieldDefine_SysID (S_FieldDefineID, SystemID) SELECT ID, 2000 FROM s_FieldsDefine WHERE TblCod = 'A01' AND FldCod = 'A0104';
UPDATE s_FieldDefine_SysID SET IsBatchEdit = 1 WHERE SystemID = 2000 AND S_FieldDefineID IN (SELECT ID FROM s_FieldsDefine WHERE TblCod = 'A01' AND FldCod = 'A0104');
-- batch entry (ListForConvene/insertValue): dues records (C04) may be added for several members at once; their saves run SYNC04
INSERT IGNORE INTO s_FieldsDefine (ID, TblCod, FldCod, FldCpt, FldTyp, FieldLength) VALUES
  ('d7000000-0000-4000-8000-000000000041', 'C04', 'C0401', '应缴金额', 'C', 100), ('d7000000-0000-4000-8000-000000000042', 'C04', 'C0407', '缴纳月份', 'D', 100);
INSERT IGNORE INTO s_FieldDefine_SysID (S_FieldDefineID, SystemID, ID, IsBatchAdd) VALUES
  ('d7000000-0000-4000-8000-000000000041', 2000, 'd7000000-0000-4000-8000-000000000141', 1), ('d7000000-0000-4000-8000-000000000042', 2000, 'd7000000-0000-4000-8000-000000000142', 1);
-- and the administrator's role may see and edit them (GetFieldsRight)
INSERT IGNORE INTO Bap_Role_FieldsDefine_R (Rid, RoleID, FieldID, RightValue) VALUES
  ('d7000000-0000-4000-8000-000000000241', '22222222-2222-2222-2222-222222222222', 'd7000000-0000-4000-8000-000000000141', 1),
  ('d7000000-0000-4000-8000-000000000242', '22222222-2222-2222-2222-222222222222', 'd7000000-0000-4000-8000-000000000142', 1);
-- business-data review and data check: a check template (persons whose sex is not filled in) under a type of system 2000,
-- itself under the person checks (dyxxgl_RenYuanXinXiJiaoHe_A)
REPLACE INTO BAP_CT_QUERY_TEMPLATE_TYPE (CodeID, CodeName, Description, CodeValue, PIndex, ParentID, PUB_STATUS, SystemID) VALUES
  ('d7000000-0000-4000-8000-000000000003', '人员信息校核', '数据检查', 'dyxxgl_RenYuanXinXiJiaoHe_A', 3, 'd7000000-0000-4000-8000-000000000003', 1, 2000),
  ('d7000000-0000-4000-8000-000000000002', '党员信息校核', '业务校核规则', 'dyxxgl_query_template_2', 2, 'd7000000-0000-4000-8000-000000000003', 1, 2000);
REPLACE INTO BAP_QUERY_TEMPLATE (TemplateID, TemplateName, Template_Desc, TemplateSQL, MainTable, MainField, WhereSQL, JoinSQL, GroupId, TypeID, PIndex, IsAdvanced, IsRemind) VALUES
  ('d7000000-0000-4000-8000-000000000012', '未填性别', '性别未填写', 'select A01.A00 from A01', 'A01', 'A00', 'where A01.A0104 IS NULL OR A01.A0104 = ''''', '', 'A',
   'd7000000-0000-4000-8000-000000000002', 1, 0, 0);
INSERT INTO BAP_Query_Template_Group_R (QueryTemplateID, GroupID) SELECT 'd7000000-0000-4000-8000-000000000012', 'd7000000-0000-4000-8000-000000000002'
  WHERE NOT EXISTS (SELECT 1 FROM BAP_Query_Template_Group_R WHERE QueryTemplateID = 'd7000000-0000-4000-8000-000000000012');
-- the page that mends it (the result names the input template of each broken rule)
INSERT IGNORE INTO s_Input_Template (InputTemplateID, TemplateName, TblCod, URL) VALUES
  ('d7000000-0000-4000-8000-000000000051', '党员基本信息', 'A01', '/dyxxgl/Manage/PartyPerson/ShowA01.do');
INSERT IGNORE INTO s_Input_Template_xh_R (RID, codeid, xhtemplateid, inputTemplateID) VALUES
  ('d7000000-0000-4000-8000-000000000061', 'd7000000-0000-4000-8000-000000000002', 'd7000000-0000-4000-8000-000000000012', 'd7000000-0000-4000-8000-000000000051');
-- party post codes (ZB09), as the code names them for C05/BJJA16 posts: a member's party posts (BJJA16Action) list the
-- posts whose code BJJA1604 is here
INSERT IGNORE INTO ZB09 (DmCod, DmCpt) VALUES ('001A', '书记'), ('001B', '副书记'), ('002K', '常务委员'), ('002A', '委员'), ('002P', '候补委员'),
  ('T71A', '纪委书记'), ('T71B', '纪委副书记'), ('T71C', '纪委委员');
