select A01.A00, A01.A0101 from A01 where 1=1
