return {
	zh_CN={id="zh_CN"; desc="简体中文"},
	zh_TW={id="zh_TW"; desc="繁體中文(台灣)"},
	zh_HK={id="zh_HK"; desc="繁體中文(香港)"},
}
