return {
	-- workshops (by building config id): unlock=1 once the building is repaired; items are workshop_formula ids with their crew size
	[1005]={id=1005; unlock=0; items={[1]={id=1; index=1; unlock=1; people=1; product=1}, [2]={id=2; index=2; unlock=1; people=2; product=1}}},
}
