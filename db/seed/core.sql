-- Core seed: the root organisation node, one administrator with his role, and the settings
-- the login reads. PASSWORD is 070 SolraDex.Security.CryptoString.Encrypt("admin123").
-- Password management stays off (no passwordValidNode row); passwords need at least 6 characters.

INSERT IGNORE INTO Z_NodeTree (NodeID, ParentID, FullName, Name, IsRegisted, NodeType, IsGBNode, IsDYNode, islocal)
VALUES ('5D877897-FD3E-44AC-9096-D3FA9A948CA7', '00000000-0000-0000-0000-000000000000', '根节点', '根节点', 1, 0, 1, 1, 1);

INSERT IGNORE INTO BAP_ROLE (ROLE_ID, NodeID, NAME, ROLE_DESC, IsCanDel, LocationID)
VALUES ('22222222-2222-2222-2222-222222222222', '5D877897-FD3E-44AC-9096-D3FA9A948CA7', '系统管理员', '系统管理员', 0,
        '00000000-0000-0000-0000-000000000000');

INSERT IGNORE INTO BAP_USER (User_ID, NodeID, GroupID, NAME, Url, PASSWORD, LOGON_NAME, UserKey, TelePhone, RelationPerson,
                             Sex, Sequence, RTXNumber, IsCanDel, isMustUseKey, LocationID, PasswordUpdateTime, department)
VALUES ('33333333-3333-3333-3333-333333333333', '5D877897-FD3E-44AC-9096-D3FA9A948CA7', '00000000-0000-0000-0000-000000000000',
        '管理员', '', 'Zf+G5B0ZvZ5caGdgMuPDKg==', 'admin', '', '', '', '男', 0, 0, 0, 0,
        '00000000-0000-0000-0000-000000000000', NOW(3), '');

INSERT IGNORE INTO BAP_USER_ROLE (USER_ROLE_ID, User_ID, Role_ID)
VALUES ('44444444-4444-4444-4444-444444444444', '33333333-3333-3333-3333-333333333333', '22222222-2222-2222-2222-222222222222');

INSERT IGNORE INTO s_Constant (CName, CValue, CDscp) VALUES
  ('passwordSecurityLevel', '1', '密码安全级别(1-5)'),
  ('passwordValidTime', '0', '密码有效天数(0为不限)');
