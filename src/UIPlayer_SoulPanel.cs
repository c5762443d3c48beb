/*
 * Fills the player's soul panel with localized labels, the player's level title, name, dao value
 * and model, and five phase rows built from the player's attributes, effects and warehouse. OnInit
 * translates the shared static label keys once and wires the three navigation buttons. OnShow then
 * pushes current values through write-only properties, each of which looks up its child widget
 * every time and does nothing when that widget is absent. SetPhase uses m_phaseGoodsID, indexed by
 * phase type minus one, to decide whether each row's Add button is shown; m_addPhase uses the same
 * mapping when the button is clicked.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIPlayer_SoulPanel : UIPlayer_PanelBase {
	/// <summary>
	/// Static, so the key-to-text replacement below happens once per process, even if several
	/// panels are created.
	/// </summary>
	static bool s_initedWord = false;

	static string sys_player_box_phase_desc = "sys_player_box_phase_desc";
	static string sys_player_box_phase_title = "sys_player_box_phase_title";
	static string sys_player_lb_lv_range = "sys_player_lb_lv_range";
	static string sys_player_lb_level = "sys_player_lb_level";
	static string sys_player_lb_age = "sys_player_lb_age";
	static string game_name_yuanshen_xiangxing = "game_name_yuanshen_xiangxing";
	static string sys_comm_no_goods = "sys_comm_no_goods";


	/// <summary>
	/// Overwrites each static key with its localized text. After the first call these fields hold
	/// display text or format strings, not keys, so it must run before any of them is formatted.
	/// </summary>
	void m_initWord(){
		if (s_initedWord)
			return;
		s_initedWord = true;
		sys_player_box_phase_desc = Configs<LanguageConfigs,LanguageConfig>.Instance.Text(sys_player_box_phase_desc);
		sys_player_box_phase_title = Configs<LanguageConfigs,LanguageConfig>.Instance.Text(sys_player_box_phase_title);
		sys_player_lb_lv_range = Configs<LanguageConfigs,LanguageConfig>.Instance.Text(sys_player_lb_lv_range);
		sys_player_lb_level =  Configs<LanguageConfigs,LanguageConfig>.Instance.Text(sys_player_lb_level);
		sys_player_lb_age = Configs<LanguageConfigs,LanguageConfig>.Instance.Text(sys_player_lb_age);
		game_name_yuanshen_xiangxing = Configs<LanguageConfigs,LanguageConfig>.Instance.Text(game_name_yuanshen_xiangxing);
		sys_comm_no_goods = Configs<LanguageConfigs,LanguageConfig>.Instance.Text(sys_comm_no_goods);
	}

	/// <summary>
	/// Entry i belongs to phase type i+1. SetPhase and m_addPhase both rely on this order and on
	/// there being five entries.
	/// </summary>
	long[] m_phaseGoodsID = new long[]{
		200015,200016,200014,200013,200017
	};



	Button m_btnAttr;
	Button m_btnJingjie;
	struct jingjieInfo{
		public string title;
		public string name;
		public int minLv;
		public int maxLv;
	}
	bool m_jingjieInited = false;
	RectTransform jingjieTemp;
	RectTransform jingjieProcessTemp;

	protected override bool OnInit ()
	{
		// Must come before anything below formats the static labels, which until now still hold
		// their keys.
		m_initWord();
		m_btnAttr = transform.GetChild<Button> ("Buttons/Attr");
		if (m_btnAttr != null) {
			m_btnAttr.onClick.AddListener (() => {
				WindowsRoot.Open<UIPlayer_AttrInfos>();
			});
		}
		m_btnJingjie = transform.GetChild<Button> ("Buttons/JingJie");
		if (m_btnJingjie != null) {
			m_btnJingjie.onClick.AddListener (() => {
				WindowsRoot.Open<UIPlayer_JingJie>();
			});
		}
		Button m_btnSet = transform.GetChild<Button>("Setting");
		if(m_btnSet != null)
		{
			m_btnSet.onClick.AddListener(()=>{
				WindowsRoot.Open<UISettingAndArchive>();
			});
		}
		// Each button is optional: a missing child just leaves that action unwired.
		return base.OnInit ();
	}

	protected override void OnShow ()
	{
		MainScene scene = SceneMgr.Instance.GetScene<MainScene> ();
		LevelInfo levelInfo = scene.LevelInfo;
		Level = levelInfo.Level;
		LevelNameConfig lvNameCfg = Configs<LevelNameConfigs, LevelNameConfig>.Instance.GetByLevel (levelInfo.Level);
		// Falls back to a placeholder when the level has no name config, or when the config has no
		// "title" entry.
		string jingjie = lvNameCfg != null ? lvNameCfg.Get<string>("title", "no cfg???") : "?????";
		Jingjie = jingjie;
		Player player = Player.Current;
 		DaoNum = player.MaxDao;
		Name = player.Name;
		Icon = player.Mode;
		// Phase rows come last and read the player directly, not the values set above.
		SetPhase ();
	}

	/// <summary>
	/// Setter only; sys_player_lb_level is used as a format string with the level as argument {0}.
	/// </summary>
	public long Level
	{
		set{
			Text lv = transform.GetChild<Text> ("PlayerInfo/Level");
			if(lv != null)
			{
				string lvStr = string.Format(sys_player_lb_level, value);
				lv.text = lvStr;
			}
		}
	}

	public string Jingjie
	{
		set{
			Text title = transform.GetChild<Text> ("PlayerInfo/Title");
			if(title != null)
			{
				title.text = value;
			}
		}
	}

	public string Name
	{
		set{
			Text name = this.transform.GetChild<Text> ("PlayerInfo/Name");
			if(name != null)
			{
				name.text = value;
			}
		}
	}

	public XNumber DaoNum
	{
		set{
			Text dao = this.transform.GetChild<Text> ("PlayerInfo/Dao");
			if(dao != null)
			{
				dao.text = ShowNumber.ToString(value);
			}
		}
	}

	public RoleModeView Icon
	{
        set
        {
            // A null mode leaves both the head sprite and the role view unchanged.
            if (value == null){
				return;
            }
            Image head = this.transform.GetChild<Image> ("PlayerInfo/Head");
            RectTransform roleView = transform.GetChild<RectTransform>("Image");
            // The sprite is loaded before the null checks, so it is loaded even if the Head image
            // is missing.
            Sprite spr = ResourceMgr.Load<Sprite>(value.icon);
            if(head != null)
            {
                head.sprite = spr;
            }
            if(roleView != null)
            {
                // The model is attached under the "Image" child, separately from the head sprite.
                value.AddToUI(roleView);
            }
        }
	}
	
	//元神相性
	public void SetPhase()
	{
		// Reads attributes phase_1 to phase_5. Each row's bar shows that phase's share of the
		// total plus a 0.3 baseline.
		Player player = Player.Current;
		AttributeGroup group = player.AttributeSet;
		XNumber total = 0;
		XNumber[] items = new XNumber[5];
		// First pass: a total is needed before any share can be computed.
		for(int i=0;i < 5;i++){
			int index = i+1;
			XNumber num = group.Get(string.Format("phase_{0}", index));
			total += num;
			items[i] = num;
		}
		for(int i=0;i < 5;i++){
			int type = i+1;
			PhaseConfig cfg = Configs<PhaseConfigs, PhaseConfig>.Instance.Get(type);
			if(cfg == null)
				continue;
			string name = cfg.Get<string>("name");
			// Values 1, 1, 2, 3, 3 give a total of 10, so phase 3 gets 2/10 + 0.3 = 0.5. When the
			// total is zero or negative, every bar gets only the 0.3 baseline.
			float process = (total <= 0 ? 0 : (float)(items[i] / total)) +0.3f;
			Text nameTxt = transform.GetChild<Text>(string.Format("Phase/{0}/Name", type));
			if(nameTxt != null){
				nameTxt.text = string.Format(game_name_yuanshen_xiangxing, name);
			}
			Text descTxt = transform.GetChild<Text>(string.Format("Phase/{0}/Desc", type));
			if(descTxt != null){
				// The description pairs this phase's name with the name of the phase whose type
				// GetBeiKezhi returns for it.
				int ke = Configs<PhaseConfigs, PhaseConfig>.Instance.GetBeiKezhi(type);
				PhaseConfig cfgKe = Configs<PhaseConfigs, PhaseConfig>.Instance.Get(ke);
				string nameKe = cfgKe.Get<string>("name");
				descTxt.text = string.Format(string.Format(sys_player_box_phase_desc, name, nameKe));
			}
			Text valueTxt = transform.GetChild<Text>(string.Format("Phase/{0}/Value", type));
			if(valueTxt != null){
				valueTxt.text = ShowNumber.ToString(items[i]);
			}
			Image img = transform.GetChild<Image>(string.Format("Phase/{0}/Image", type));
			if(img != null)
			{
				img.fillAmount = process;
			}
			// Without effects the row skips its effect texts and its Add button, leaving whatever
			// they showed before.
			EffectInfo[] effInfos = player.GetPhaseEffects(type);
			if(effInfos == null)
				continue;
			string effect = string.Empty;
			string value = string.Empty;
			for(int k=0;k < effInfos.Length;k++){
				EffectInfo info = effInfos[k];
				// Puts a newline before every entry after index 0, so names and values line up as
				// two parallel columns.
				string wrapString = k == 0 ? string.Empty : "\n";
				EffectDesc effDesc = EffectDesc.GetEffectDesc(info);
				if(effDesc != null){
					effect = string.Format("{0}{2}{1}", effect, effDesc.Name, wrapString);
					value = string.Format("{0}{2}{1}", value, effDesc.ValueString(info.Value), wrapString);
				}
			}
			Text effTxt = transform.GetChild<Text>(string.Format("Phase/{0}/Effect", type));
			Text effValueTxt = transform.GetChild<Text>(string.Format("Phase/{0}/EffectValue", type));
			if(effTxt != null){
				effTxt.text = effect;
			}
			if(effValueTxt != null){
				effValueTxt.text = value;
			}

			Button addBtn = transform.GetChild<Button>(string.Format("Phase/{0}/Add", type));
			if (addBtn != null){
				// i is this phase's position in m_phaseGoodsID, matching type - 1.
				long goodsID = m_phaseGoodsID[i];

				var item = Player.Current.Warehouse.Find(goodsID);
				// The button is visible only while at least one of the phase's goods is in the
				// warehouse.
				if (item == null || item.Count < 1){
					addBtn.gameObject.SetActive(false);
				}else{
					addBtn.gameObject.SetActive(true);
				}
				// SetPhase runs on every OnShow, so old listeners are cleared to keep clicks from
				// stacking handlers.
				addBtn.onClick.RemoveAllListeners();
				addBtn.onClick.AddListener(()=>{
					// type is declared inside the loop, so each closure captures its own phase
					// number.
					m_addPhase(type);
				});
			}
		}
	}

	void m_addPhase(int t){
		Debug.Log("m_addPhase "+t);

		// Converts the 1-based phase type back to its index in m_phaseGoodsID; types outside 1 to
		// 5 are ignored.
		int index = t -1;
		if (index < 0 || index >= m_phaseGoodsID.Length){
			return;
		}
		long goodsID = m_phaseGoodsID[index];

		var item = Player.Current.Warehouse.Find(goodsID);
		// Checked again on click, because the warehouse may have changed since the row was drawn.
		if (item == null || item.Count < 1){
			var cone = GoodsManager.Instance.Get(goodsID);
			string str = string.Empty;
			if (cone != null){
				// The tip uses the goods name when the goods are known, and an empty name
				// otherwise.
				str = cone.Name;
			}
			UIFlyTips.ShowTips(string.Format(sys_comm_no_goods, str), Color.red);
			return;
		}

		// Hands the found warehouse item to the item info window.
		WindowsRoot.Open<UIWarehouseItemInfo>(item);
	}
}
