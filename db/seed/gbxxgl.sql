-- Cadre module (gbxxgl, 061): the main-page entry (the module's own navigation page lists the
-- joined functions), the code tables its pages pick from, and the administrator's data-range
-- setting that ListBAP_Role_Data_Zb910Action reads.
-- (user.sql makes the role code-set tables after this module's schema; the rights SQL of UserRight reads their grant value)
ALTER TABLE Bap_Role_JB01_R ADD COLUMN IF NOT EXISTS RightValue INT NOT NULL DEFAULT 0;
ALTER TABLE Bap_Role_JB03_R ADD COLUMN IF NOT EXISTS RightValue INT NOT NULL DEFAULT 0;
ALTER TABLE S_FieldDefine_SysID ADD COLUMN IF NOT EXISTS IsMust INT DEFAULT 0;
-- a user group's office (LoadPersonAction: where the imports of the user's group go)
ALTER TABLE BAP_Groups ADD COLUMN IF NOT EXISTS JB01_Dmcod VARCHAR(50);
INSERT IGNORE INTO S_Portal_Page_Define (PageID, PageName, Description, Porder) VALUES
  ('5d0c0061-0000-4000-8000-000000000001', '干部信息管理', '/gbxxgl/GgxxglGuideAction.do', 30);

-- cadre identities (JB03, per node), categories (BJ015), data ranges (ZB910), reserve batches (JB004)
INSERT IGNORE INTO JB03 (Dmcod, NodeID, DmGrp, DmCpt, DmLevCod, DmAbr1, InpAbr, InpFrq, YesPrv, Attribute, IsCanUse) VALUES
  ('1', '5d877897-fd3e-44ac-9096-d3fa9a948ca7', 'JB03', '公务员', '1', '公务员', '公务员', 1, 1, 7, 1),
  ('2', '5d877897-fd3e-44ac-9096-d3fa9a948ca7', 'JB03', '参照管理人员', '2', '参公', '参公', 2, 1, 7, 1),
  ('3', '5d877897-fd3e-44ac-9096-d3fa9a948ca7', 'JB03', '事业人员', '3', '事业', '事业', 3, 1, 7, 1);
INSERT IGNORE INTO BJ015 (Dmcod, DmGrp, DmCpt, DmLevCod, DmAbr1, InpAbr, InpFrq, YesPrv, Attribute, IsCanUse) VALUES
  ('1', 'BJ015', '市管干部', '1', '市管', '市管', 1, 1, 7, 1),
  ('2', 'BJ015', '县处级干部', '2', '县处级', '县处级', 2, 1, 7, 1);
INSERT IGNORE INTO ZB910 (Dmcod, NodeID, DmGrp, DmCpt, DmLevCod, DmAbr1, InpFrq) VALUES
  ('1', '5d877897-fd3e-44ac-9096-d3fa9a948ca7', 'ZB910', '全部数据', '1', '全部', 1);
INSERT IGNORE INTO JB004 (Dmcod, DmGrp, DmCpt, DmLevCod, DmAbr1, InpAbr, InpFrq, YesPrv, Attribute, IsCanUse) VALUES
  ('01', 'JB004', '第一批', '01', '第一批', '第一批', 1, 1, 7, 1);
INSERT IGNORE INTO Bap_Userconfig (UserConfigID, Userid, ConfigKey, ConfigValue) VALUES
  ('5d0c0061-0000-4000-8000-00000000c001', '33333333-3333-3333-3333-333333333333', 'DatabaseSelect', '<root><gblb>1</gblb><gbsf>1</gbsf></root>');

-- The root node's own settings, which UserRight reads for the login node (S_NODE_CONSTANT_R):
-- no office (JB01) or identity (JB03) sets, units without 归口 grouping (JB02), ordinary node.
INSERT IGNORE INTO S_NODE_CONSTANT_R (ID, NODEID, NODECONSTANTID, CNAME, CVALUE, PORDER) VALUES
  ('5d0c0061-0000-4000-8000-0000000000b1', '5d877897-fd3e-44ac-9096-d3fa9a948ca7', '9128af02-96e5-4dce-866a-58eb4e5455b2', 'HasJB01', '0', 1),
  ('5d0c0061-0000-4000-8000-0000000000b2', '5d877897-fd3e-44ac-9096-d3fa9a948ca7', '88f4c1e8-1313-4b3e-b36e-817a1009d9bc', 'HasJB02', '0', 2),
  ('5d0c0061-0000-4000-8000-0000000000b3', '5d877897-fd3e-44ac-9096-d3fa9a948ca7', '64d08f36-ae27-448d-8cc2-643bb2c1e15e', 'HasJB03', '0', 3),
  ('5d0c0061-0000-4000-8000-0000000000b4', '5d877897-fd3e-44ac-9096-d3fa9a948ca7', 'c3836bae-55ac-4c74-b03c-9beffef394c4', 'IsQY', '0', 4);

-- field definitions of the person set the generic save (AddPersonSaveAction.DoSave) reads:
-- key and name of A01
INSERT IGNORE INTO s_FieldsDefine (ID, TblCod, FldCod, FldCpt, FldTyp, FieldLength, IsPrim) VALUES
  ('5d0c0061-0000-4000-8000-0000000000f1', 'A01', 'A00', '人员主键', 'C', 36, 1),
  ('5d0c0061-0000-4000-8000-0000000000f2', 'A01', 'A0101', '姓名', 'C', 100, 0),
  ('5d0c0061-0000-4000-8000-0000000000f3', 'A01', 'A0187A', '熟悉专业有何专长', 'C', 200, 0);
-- in the cadre system (1011) the specialty field is open to batch change, and the administrator's
-- role may see and edit it (GetFieldsRight: role grant RightValue 1 on the field's system row)
INSERT IGNORE INTO S_FieldDefine_SysID (S_FieldDefineID, SystemID, ID, IsDisplayField, IsBatchEdit) VALUES
  ('5d0c0061-0000-4000-8000-0000000000f2', 1011, '5d0c0061-0000-4000-8000-0000000001f2', 1, 0),
  ('5d0c0061-0000-4000-8000-0000000000f3', 1011, '5d0c0061-0000-4000-8000-0000000001f3', 1, 1);
INSERT IGNORE INTO Bap_Role_FieldsDefine_R (Rid, RoleID, FieldID, RightValue) VALUES
  ('5d0c0061-0000-4000-8000-0000000002f2', '22222222-2222-2222-2222-222222222222', '5d0c0061-0000-4000-8000-0000000001f2', 1),
  ('5d0c0061-0000-4000-8000-0000000002f3', '22222222-2222-2222-2222-222222222222', '5d0c0061-0000-4000-8000-0000000001f3', 1);

-- Moves: the login node in the node list the move pages name nodes from; the fields of the exit
-- (A30) and entry (A29) sets that the move forms save (personMoveOutAction/PersonMoveInAction.DoSave)
INSERT IGNORE INTO Z_Node_ZENVEREX_R (NodeID, ParentID, FullName, Name, IsRegisted, NodeType)
  VALUES ('5d877897-fd3e-44ac-9096-d3fa9a948ca7', '00000000-0000-0000-0000-000000000000', '根节点', '根节点', 1, 0);
INSERT IGNORE INTO s_FieldsDefine (ID, TblCod, FldCod, FldCpt, FldTyp, FieldLength, IsPrim) VALUES
  ('5d0c0061-0000-4000-8000-000000000301', 'A30', 'A00', '人员主键', 'C', 36, 1),
  ('5d0c0061-0000-4000-8000-000000000302', 'A30', 'RecordID', '记录主键', 'C', 36, 0),
  ('5d0c0061-0000-4000-8000-000000000303', 'A30', 'A3004', '退出时间', 'C', 50, 0),
  ('5d0c0061-0000-4000-8000-000000000304', 'A30', 'A3007', '批准文号', 'C', 500, 0),
  ('5d0c0061-0000-4000-8000-000000000305', 'A30', 'A3011', '退出原因', 'C', 500, 0),
  ('5d0c0061-0000-4000-8000-000000000291', 'A29', 'A00', '人员主键', 'C', 36, 1),
  ('5d0c0061-0000-4000-8000-000000000292', 'A29', 'RecordID', '记录主键', 'C', 36, 0),
  ('5d0c0061-0000-4000-8000-000000000293', 'A29', 'A2907', '进入时间', 'C', 500, 0),
  ('5d0c0061-0000-4000-8000-000000000294', 'A29', 'A2911', '进入方式', 'C', 500, 0),
  ('5d0c0061-0000-4000-8000-000000000295', 'A29', 'A2917', '进入原因', 'C', 500, 0);

-- Data checks: the finding the check page records itself (a photo file that is missing); it doesn't hold a person back from submission
INSERT IGNORE INTO DataAudit_Type (RID, type, Name) VALUES ('a5577e4d-44d8-41f6-9aed-f91b89904ee6', '0', '照片文件缺失');

-- Unit basic situation: a unit's texts (BJJB60, made by query.sql) and an office group's JB01 code (Bap_Groups, user.sql)
-- (BJJB6026C: the unit's person-list SQL fragments as JSON [{type, sql}], JiBenQingKuangshowPersonFcAction)
ALTER TABLE BJJB60 ADD COLUMN IF NOT EXISTS BJJB6010 LONGTEXT, ADD COLUMN IF NOT EXISTS BJJB6011 LONGTEXT,
  ADD COLUMN IF NOT EXISTS BJJB6012 LONGTEXT, ADD COLUMN IF NOT EXISTS BJJB6013 LONGTEXT, ADD COLUMN IF NOT EXISTS BJJB6014 LONGTEXT,
  ADD COLUMN IF NOT EXISTS BJJB6015 LONGTEXT, ADD COLUMN IF NOT EXISTS BJJB6016 LONGTEXT, ADD COLUMN IF NOT EXISTS BJJB6017 LONGTEXT,
  ADD COLUMN IF NOT EXISTS BJJB6024 LONGTEXT, ADD COLUMN IF NOT EXISTS BJJB6025 LONGTEXT, ADD COLUMN IF NOT EXISTS BJJB6026 LONGTEXT,
  ADD COLUMN IF NOT EXISTS BJJB6026C LONGTEXT,
  ADD COLUMN IF NOT EXISTS BJJB6027 LONGTEXT, ADD COLUMN IF NOT EXISTS BJJB6028 LONGTEXT, ADD COLUMN IF NOT EXISTS BJJB6029 LONGTEXT,
  ADD COLUMN IF NOT EXISTS BJJB6030 LONGTEXT, ADD COLUMN IF NOT EXISTS BJJB6048 LONGTEXT, ADD COLUMN IF NOT EXISTS BJJB6049 LONGTEXT;
ALTER TABLE Bap_Groups ADD COLUMN IF NOT EXISTS JB01_Dmcod VARCHAR(50);

-- PDA package: the folder the static pages are written to before they are zipped (PDAFileDownloadAction)
INSERT IGNORE INTO s_Constant (CName, CValue, CDscp) VALUES ('PDAOUTPUTPATH', '/tmp/enterprise-pda/', 'PDA 数据包生成目录');
-- the self-defined roster's columns (CreateColumn, AddOneColData): code, caption, the A01 expression that gives it
INSERT IGNORE INTO BAP_SelfDefining_ColumnSet (Dmcod, DmCpt, Source, joinSql, params, Corder) VALUES
  ('A0101', '姓名', 'A01.A0101', '', '', 1), ('A0104', '性别', 'A01.A0104', '', '', 2), ('A0107', '出生年月', 'A01.A0107', '', '', 3),
  ('A0117', '民族', 'A01.A0117', '', '', 4), ('A0201B', '工作单位及职务', 'A01.A0201B', '', '', 5);
-- the young-cadre sync (063 MessageEntity.UpdateData) copies the fields s_FieldsDefine lists for each table, A01_FUNCTION among them
INSERT IGNORE INTO s_FieldsDefine (ID, TblCod, FldCod, FldCpt, FldTyp, FieldLength) VALUES
  ('9b6a0001-0000-4000-8000-000000000001', 'A01_FUNCTION', 'A00', '人员标识', 'C', 36);
-- nationalities (GB3304): the overview form's 民族 and the rosters' and reports' captions; '01' 汉族 is the code the
-- minority reports leave out (A0117 <> '01')
INSERT IGNORE INTO GB3304 (DmCod, DmCpt) VALUES
  ('01', '汉族'), ('02', '蒙古族'), ('03', '回族'), ('04', '藏族'), ('05', '维吾尔族'), ('06', '苗族'), ('07', '彝族'),
  ('08', '壮族'), ('09', '布依族'), ('10', '朝鲜族'), ('11', '满族'), ('12', '侗族'), ('13', '瑶族'), ('14', '白族'),
  ('15', '土家族'), ('16', '哈尼族'), ('17', '哈萨克族'), ('18', '傣族'), ('19', '黎族'), ('20', '傈僳族'), ('21', '佤族'),
  ('22', '畲族'), ('23', '高山族'), ('24', '拉祜族'), ('25', '水族'), ('26', '东乡族'), ('27', '纳西族'), ('28', '景颇族'),
  ('29', '柯尔克孜族'), ('30', '土族'), ('31', '达斡尔族'), ('32', '仫佬族'), ('33', '羌族'), ('34', '布朗族'), ('35', '撒拉族'),
  ('36', '毛南族'), ('37', '仡佬族'), ('38', '锡伯族'), ('39', '阿昌族'), ('40', '普米族'), ('41', '塔吉克族'), ('42', '怒族'),
  ('43', '乌孜别克族'), ('44', '俄罗斯族'), ('45', '鄂温克族'), ('46', '德昂族'), ('47', '保安族'), ('48', '裕固族'), ('49', '京族'),
  ('50', '塔塔尔族'), ('51', '独龙族'), ('52', '鄂伦春族'), ('53', '赫哲族'), ('54', '门巴族'), ('55', '珞巴族'), ('56', '基诺族'),
  ('97', '其他'), ('98', '外国血统中国籍人士');
-- political status (GB/T 4762, A01.A0141, A39.A3921/A3905): the overview's, rosters' and reports' 政治面貌 captions
INSERT IGNORE INTO GB4762 (DmCod, DmCpt) VALUES
  ('01', '中国共产党党员'), ('02', '中国共产党预备党员'), ('03', '中国共产主义青年团团员'), ('04', '中国国民党革命委员会会员'),
  ('05', '中国民主同盟盟员'), ('06', '中国民主建国会会员'), ('07', '中国民主促进会会员'), ('08', '中国农工民主党党员'),
  ('09', '中国致公党党员'), ('10', '九三学社社员'), ('11', '台湾民主自治同盟盟员'), ('12', '无党派民主人士'), ('13', '群众');
-- cadre identities the code filters by (A01_JB03_R.Dmcod): '01' (市管干部: the trips-abroad lists and counts, the post
-- staffing counts), '02' (中管干部, counted apart in the post staffing texts), '57' (counted with '01' wherever the code
-- counts; the code gives it no caption of its own)
INSERT IGNORE INTO JB03 (Dmcod, NodeID, DmGrp, DmCpt, DmLevCod, DmAbr1, InpAbr, InpFrq, YesPrv, Attribute, IsCanUse) VALUES
  ('01', '5d877897-fd3e-44ac-9096-d3fa9a948ca7', 'JB03', '市管干部', '01', '市管', '市管', 4, 1, 7, 1),
  ('02', '5d877897-fd3e-44ac-9096-d3fa9a948ca7', 'JB03', '中管干部', '02', '中管', '中管', 5, 1, 7, 1),
  ('57', '5d877897-fd3e-44ac-9096-d3fa9a948ca7', 'JB03', '其他市管干部', '57', '其他市管', '其他市管', 6, 1, 7, 1);
-- places (ZB01): countries and regions a trip abroad (A12.A1201) names, matched by caption or abbreviation (the
-- trip import's check, else 没有对应代码), codes after ISO 3166-1 numeric; and the four municipalities whose
-- codes the native-place texts name ('110', '120', '310', '500': their DmAbr2 stands alone)
INSERT IGNORE INTO ZB01 (DmCod, DmCpt, DmAbr1, DmAbr2, InpAbr) VALUES
  ('840', '美利坚合众国', '美国', '美国', 'MG'), ('392', '日本国', '日本', '日本', 'RB'), ('410', '大韩民国', '韩国', '韩国', 'HG'),
  ('826', '大不列颠及北爱尔兰联合王国', '英国', '英国', 'YG'), ('250', '法兰西共和国', '法国', '法国', 'FG'),
  ('276', '德意志联邦共和国', '德国', '德国', 'DG'), ('643', '俄罗斯联邦', '俄罗斯', '俄罗斯', 'ELS'),
  ('124', '加拿大', '加拿大', '加拿大', 'JND'), ('036', '澳大利亚联邦', '澳大利亚', '澳大利亚', 'ADLY'),
  ('554', '新西兰', '新西兰', '新西兰', 'XXL'), ('702', '新加坡共和国', '新加坡', '新加坡', 'XJP'),
  ('458', '马来西亚', '马来西亚', '马来西亚', 'MLXY'), ('764', '泰王国', '泰国', '泰国', 'TG'),
  ('704', '越南社会主义共和国', '越南', '越南', 'YN'), ('356', '印度共和国', '印度', '印度', 'YD'),
  ('380', '意大利共和国', '意大利', '意大利', 'YDL'), ('724', '西班牙王国', '西班牙', '西班牙', 'XBY'),
  ('528', '荷兰王国', '荷兰', '荷兰', 'HL'), ('756', '瑞士联邦', '瑞士', '瑞士', 'RS'), ('752', '瑞典王国', '瑞典', '瑞典', 'RD'),
  ('076', '巴西联邦共和国', '巴西', '巴西', 'BX'), ('710', '南非共和国', '南非', '南非', 'NF'),
  ('818', '阿拉伯埃及共和国', '埃及', '埃及', 'AJ'),
  ('344', '中国香港特别行政区', '香港', '香港', 'XG'), ('446', '中国澳门特别行政区', '澳门', '澳门', 'AM'), ('158', '中国台湾', '台湾', '台湾', 'TW'),
  ('110000', '北京市', '北京市', '北京', 'BJ'), ('120000', '天津市', '天津市', '天津', 'TJ'),
  ('310000', '上海市', '上海市', '上海', 'SH'), ('500000', '重庆市', '重庆市', '重庆', 'CQ');
