return { gold=100; immortal=10; gift1=400001; gift2=400001; gift_year=400001; keep_day=30; get_imm_vip=1; get_gift1_vip=2; get_gift2_vip=3 }
