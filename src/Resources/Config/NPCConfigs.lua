return {
	-- XueYu NPCs: they own buildings (a building's param owner = the NPC's id in the world's entityList); tasks name them by this id in begin_npc / finish_npc
	[1]={id=1; name="铁匠"; desc="守着熄灭炉火的老铁匠"; level=10; race_type=1; birthday=250000000; pre_life=259200000; speed=20},
}
