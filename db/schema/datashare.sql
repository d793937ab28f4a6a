-- Data sharing (007/013): merging two duplicate person or unit records. The procedures the merge
-- actions call (in @FirstX00/@SecondX00 and their systems, out the kept and the removed key). The first record stays and takes the second's systems and node links; the second
-- is removed (a unit's direct subunits move under the kept unit). The person, unit and hierarchy
-- tables belong to other parts; db/seed/datashare.sql creates them only if missing.
DELIMITER //
CREATE OR REPLACE PROCEDURE S_share_A(IN NodeID VARCHAR(40), IN FirstA00 VARCHAR(40), IN FirstSystem VARCHAR(10),
  IN SecondA00 VARCHAR(40), IN SecondSystem VARCHAR(10), OUT Save_A00 VARCHAR(40), OUT Delete_A00 VARCHAR(40))
BEGIN
  IF FirstA00 = SecondA00 THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = '不能合并同一个人员'; END IF;
  UPDATE A01 a SET a.BJXA0198 = CAST(CAST(IFNULL(NULLIF(FirstSystem, ''), '0') AS UNSIGNED) | CAST(IFNULL(NULLIF(SecondSystem, ''), '0') AS UNSIGNED) AS CHAR)
    WHERE a.A00 = FirstA00;
  INSERT IGNORE INTO A01_Node_R (A00, NodeID, pk) SELECT FirstA00, r.NodeID, r.pk FROM A01_Node_R r WHERE r.A00 = SecondA00;
  DELETE r FROM A01_Node_R r WHERE r.A00 = SecondA00;
  DELETE a FROM A01 a WHERE a.A00 = SecondA00;
  SET Save_A00 = FirstA00, Delete_A00 = SecondA00;
END//
CREATE OR REPLACE PROCEDURE S_share_B(IN NodeID VARCHAR(40), IN FirstB00 VARCHAR(40), IN FirstSystem VARCHAR(10),
  IN SecondB00 VARCHAR(40), IN SecondSystem VARCHAR(10), OUT Save_B00 VARCHAR(40), OUT Delete_B00 VARCHAR(40))
BEGIN
  IF FirstB00 = SecondB00 THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = '不能合并同一个单位'; END IF;
  UPDATE B01 b JOIN B01 s ON s.B00 = SecondB00
    SET b.BJXB0198 = IF(IFNULL(b.BJXB0198, '0') = '1' OR IFNULL(s.BJXB0198, '0') = '1', '1', '0'),
        b.BJXB0199 = IF(IFNULL(b.BJXB0199, '0') = '1' OR IFNULL(s.BJXB0199, '0') = '1', '1', '0')
    WHERE b.B00 = FirstB00;
  INSERT IGNORE INTO B01_Node_R (B00, NodeID) SELECT FirstB00, r.NodeID FROM B01_Node_R r WHERE r.B00 = SecondB00;
  UPDATE IGNORE ZB02_Hiber h SET h.DmParentCod = FirstB00 WHERE h.DmParentCod = SecondB00 AND h.DmParentLev = 1;
  DELETE h FROM ZB02_Hiber h WHERE h.DmCod = SecondB00 OR h.DmParentCod = SecondB00;
  DELETE z FROM ZB02 z WHERE z.DmCod = SecondB00;
  DELETE r FROM B01_Node_R r WHERE r.B00 = SecondB00;
  DELETE b FROM B01 b WHERE b.B00 = SecondB00;
  SET Save_B00 = FirstB00, Delete_B00 = SecondB00;
END//
DELIMITER ;
