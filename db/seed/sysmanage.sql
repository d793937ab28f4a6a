-- System management seed: the rows the code names by id. The node-tree root the code uses
-- ({5D877897-...}: 003 SystemManagementAction, 018's top units, 023 Query_TemplateDao), the three
-- node constants the org tree reads with their node-type defaults (names without '_': the save
-- splits "constantid_name" at every '_'), the two query scheme points the resource editor treats
-- specially (user.sql has the function point), two resource types, one system, and the temp
-- folders the code writes to (for the temp-file admin).

INSERT IGNORE INTO Z_NodeTree (NodeID, ParentID, FullName, Name, IsRegisted, NodeType, IsGBNode, IsDYNode, islocal)
VALUES ('5d877897-fd3e-44ac-9096-d3fa9a948ca7', '00000000-0000-0000-0000-000000000000', '系统管理', '系统管理', 1, 0, 1, 1, 1);

INSERT IGNORE INTO JB_SystemID (SystemID, SystemName, SysNavUrl, Porder, SystemFullName)
VALUES (1011, '干部信息管理', '', 1, '干部信息管理系统');

INSERT IGNORE INTO S_NODE_CONSTANT (ID, PNAME, SYSTEMID) VALUES
  ('88f4c1e8-1313-4b3e-b36e-817a1009d9bc', '人员树类型', 1011),
  ('c3836bae-55ac-4c74-b03c-9beffef394c4', '组织类型', 1011),
  ('9128af02-96e5-4dce-866a-58eb4e5455b2', '虚拟组织', 1011);

INSERT IGNORE INTO S_NODETYPE_CONSTANT_R (ID, CONSTANTID, NODETYPE, CNAME, CVALUE, CDESC, CTYPE, PORDER) VALUES
  ('0b8a1c52-3f0e-4c39-9f4b-5a0d6d0e0001', '88f4c1e8-1313-4b3e-b36e-817a1009d9bc', 0, 'HasJB02', '0', '0:人员树和虚拟树一起显示;1:只显示虚拟组织树和人员树', '1', 1),
  ('0b8a1c52-3f0e-4c39-9f4b-5a0d6d0e0002', 'c3836bae-55ac-4c74-b03c-9beffef394c4', 0, 'IsQY', '0', '0:行政组织树;1:节点分组树;2:龙组织树', '1', 2),
  ('0b8a1c52-3f0e-4c39-9f4b-5a0d6d0e0003', '9128af02-96e5-4dce-866a-58eb4e5455b2', 0, 'IsV', '0', '1:只显示虚拟节点;0:都显示', '1', 3);

INSERT IGNORE INTO S_SCHEME_POINT (ID, NAME, SYSTEMID) VALUES
  ('42b07eea-19b8-441f-8873-dec8ab786544', '固定查询', 1011),
  ('93e39e34-21f3-4cfe-b98b-7281a4a6aa30', '常用查询', 1011);

INSERT IGNORE INTO S_SCHEME_RESOURCE_TYPE (ID, NAME) VALUES ('0009', '功能'), ('0001', '录入模板');

INSERT IGNORE INTO s_tempDirectory (Path) VALUES
  ('modules/report/doc/temp/'), ('modules/gbxxgl/ZipFolder/DataImport/'), ('modules/datamove/ZipFolder/DataImport/');

-- Main-page entries of system management and the org tree.
INSERT IGNORE INTO S_Portal_Page_Define (PageID, PageName, Description, Porder) VALUES
  ('5d0c0001-0000-4000-8000-000000000001', '系统管理', '/systemmanage/SystemManagementAction.do', 20),
  ('5d0c0001-0000-4000-8000-000000000002', '组织机构树', '/orgtree/NewOrgTreeAction.do', 21),
  ('5d0c0001-0000-4000-8000-000000000003', '功能菜单', '/systemmanage/SystemManageAction.do', 22);
