return {
	-- store items; ids are the store product ids (item2 = month card, item7 = year card); price: the store's price in US dollars
	item1={id="item1"; name="charge_name_item1"; desc="charge_desc_item1"; icon="Icon/Charge/1"; gold=60; immortal=0; rate=1; price="0.99"},
	item2={id="item2"; name="charge_name_item2"; desc="charge_desc_item2"; icon="Icon/Charge/moon"; gold=300; immortal=0; rate=1; price="4.99"},
	item3={id="item3"; name="charge_name_item3"; desc="charge_desc_item3"; icon="Icon/Charge/3"; gold=300; immortal=10; rate=1; price="4.99"},
	item4={id="item4"; name="charge_name_item4"; desc="charge_desc_item4"; icon="Icon/Charge/4"; gold=980; immortal=30; rate=1.1; price="14.99"},
	item5={id="item5"; name="charge_name_item5"; desc="charge_desc_item5"; icon="Icon/Charge/5"; gold=1980; immortal=60; rate=1.2; price="29.99"},
	item6={id="item6"; name="charge_name_item6"; desc="charge_desc_item6"; icon="Icon/Charge/6"; gold=6480; immortal=200; rate=1.3; price="99.99"},
	item7={id="item7"; name="charge_name_item7"; desc="charge_desc_item7"; icon="Icon/Charge/year"; gold=3000; immortal=0; rate=1; price="49.99"},
}
