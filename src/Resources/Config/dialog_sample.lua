return {
	-- task dialogs (tips is required: UIDialog parses it): each line's text (a language key or the text), its speaker (0 = the player, else none) and side
	M001_begin={id="M001_begin"; words={{text="这雪域荒无人烟，只有一座荒废的铁匠铺。"; role="0"; side="Left"; tips=""}, {text="修好铁匠铺，或许能打听到些消息。"; tips="修好铁匠铺"}}},
	M001_process={id="M001_process"; words={{text="铁匠铺还没修好。"; role="0"; side="Left"; tips=""}}},
	M001_finish={id="M001_finish"; words={{text="铁匠：多谢！枯井下面藏着些食物，钥匙给你。"; side="Right"; tips=""}}},
	M002_begin={id="M002_begin"; words={{text="去看看那口枯井。"; role="0"; side="Left"; tips="修好枯井"}}},
	M002_process={id="M002_process"; words={{text="枯井还没修好。"; role="0"; side="Left"; tips=""}}},
	M002_finish={id="M002_finish"; words={{text="井下有一只箱子。"; role="0"; side="Left"; tips=""}}},
	M003_begin={id="M003_begin"; words={{text="铁匠：把杂货铺也修一修吧。"; side="Right"; tips="修好杂货铺"}}},
	M003_process={id="M003_process"; words={{text="铁匠：杂货铺还没修好。"; side="Right"; tips=""}}},
	M003_finish={id="M003_finish"; words={{text="铁匠：做得好！"; side="Right"; tips=""}}},
}
