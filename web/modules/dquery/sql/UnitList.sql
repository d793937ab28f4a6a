select B01.B00, B01.B0101 from B01 where 1=1
