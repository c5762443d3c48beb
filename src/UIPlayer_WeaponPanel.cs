/*
 * Shows the player's weapons in a paged scroll list, with a detail area for the weapon currently
 * on screen. OnInit resolves the widgets and gives the level-up, level-up-all and unlock buttons
 * click handlers. Those handlers branch on the state string ("n" or "g") that m_refreshWeaponInfo
 * last set on each button. OnShow fills the list once, sorted by ID, and registers scroll
 * callbacks. Turning a page stores the weapon in m_info and refreshes the details, while the end
 * callback toggles the arrows. Level labels and attribute rows are rebuilt only when the shown
 * weapon or its level changes, and m_showAttr draws each row from m_nowLevel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIPlayer_WeaponPanel : UIPlayer_PanelBase {

	XScrollView m_panel_weapon;
	Button m_infoArrawLeft;
	Button m_infoArrawRight;
	/// <summary>
	/// Level of the weapon whose labels and attribute rows were last built. m_showAttr multiplies
	/// by it.
	/// </summary>
	int m_nowLevel;

	RectTransform m_unlockInfo;

	/// <summary>
	/// A single icon, created in OnInit, that shows the weapon's upgrade material and its count.
	/// </summary>
	UIIcon m_icon;
	GridLayoutGroup m_iconsGroup;
	UIButton m_levelupAll;
	UIButton m_levelup;
	UIButton m_unlock;
	Text m_level;
	Text m_name;
	Text m_desc;
	Text m_maxLevel;
	XScrollView m_attrs;

	/// <summary>
	/// Static flag: the keys below are replaced by localized text only once per process.
	/// </summary>
	static bool s_initedWord = false;

	static string sys_player_tips_weapon_create = "sys_player_tips_weapon_create";
	static string sys_player_btn_weapon_level = "sys_player_btn_weapon_level";
	static string sys_player_btn_weapon_create = "sys_player_btn_weapon_create";

	static string sys_player_btn_create_need = "sys_player_btn_create_need";
	static string sys_player_lb_level = "sys_player_lb_level";

	static string sys_wp_tips_max = "sys_wp_tips_max";
	static string sys_wp_tips_level = "sys_wp_tips_level";
	static string sys_wp_tips_no_cost = "sys_wp_tips_no_cost";
	static string sys_wp_label_level = "sys_wp_label_level";
	static string sys_wp_label_maxlevel = "sys_wp_label_maxlevel";
	static string sys_wp_label_mat_count = "sys_wp_label_mat_count";

	static string sys_wp_label_to_wld = "sys_wp_label_to_wld";
	static string sys_wp_label_levelup = "sys_wp_label_levelup";

	/// <summary>
	/// Swaps each static key for its localized text. Formats below depend on this having run first.
	/// </summary>
	void m_initWord(){
		if (s_initedWord)
			return;
		s_initedWord = true;

		sys_player_tips_weapon_create = Configs<LanguageConfigs,LanguageConfig>.Instance.Text(sys_player_tips_weapon_create);
		sys_player_btn_weapon_level = Configs<LanguageConfigs,LanguageConfig>.Instance.Text(sys_player_btn_weapon_level);
		sys_player_btn_weapon_create = Configs<LanguageConfigs,LanguageConfig>.Instance.Text(sys_player_btn_weapon_create);

		sys_player_btn_create_need =Configs<LanguageConfigs,LanguageConfig>.Instance.Text(sys_player_btn_create_need);
		sys_player_lb_level = Configs<LanguageConfigs,LanguageConfig>.Instance.Text(sys_player_lb_level);

		sys_wp_tips_max = Configs<LanguageConfigs,LanguageConfig>.Instance.Text(sys_wp_tips_max);
		sys_wp_tips_level = Configs<LanguageConfigs,LanguageConfig>.Instance.Text(sys_wp_tips_level);
		sys_wp_tips_no_cost = Configs<LanguageConfigs,LanguageConfig>.Instance.Text(sys_wp_tips_no_cost);
		sys_wp_label_level = Configs<LanguageConfigs,LanguageConfig>.Instance.Text(sys_wp_label_level);
		sys_wp_label_maxlevel = Configs<LanguageConfigs,LanguageConfig>.Instance.Text(sys_wp_label_maxlevel);
		sys_wp_label_mat_count = Configs<LanguageConfigs,LanguageConfig>.Instance.Text(sys_wp_label_mat_count);

		sys_wp_label_levelup = Configs<LanguageConfigs,LanguageConfig>.Instance.Text(sys_wp_label_levelup);

		sys_wp_label_to_wld = Configs<LanguageConfigs,LanguageConfig>.Instance.Text(sys_wp_label_to_wld);
	}

	protected override bool OnInit ()
	{
		m_initWord ();
		m_panel_weapon = transform.GetChild<XScrollView> ("List");
		m_infoArrawLeft = transform.GetChild<Button> ("Arrow/L");
		if (m_infoArrawLeft != null) {
			m_infoArrawLeft.onClick.AddListener (() => {
				m_showNextWeapon(false);
			});
		}
		m_infoArrawRight = transform.GetChild<Button> ("Arrow/R");
		if (m_infoArrawRight != null) {
			m_infoArrawRight.onClick.AddListener (() => {
				m_showNextWeapon ();
			});
		}
		m_attrs = transform.GetChild<XScrollView>("Info/Attr");
		if (m_attrs != null) {
			m_attrs.OnShow = m_showAttr;
		}
		m_iconsGroup = transform.GetChild<GridLayoutGroup> ("Info/Icons");
		// The icon comes from a prefab and is parented under the Icons grid. localScale is reset
		// so it keeps its prefab size there.
		m_icon = ResourceMgr.Instantiate<UIIcon>("UIElement/Icon");
		Transform tf = m_icon.transform;
		tf.SetParent (m_iconsGroup.transform, false);
		tf.SetAsLastSibling ();
		tf.localScale = Vector3.one;
		m_icon.gameObject.SetActive (true);

		m_level = transform.GetChild<Text> ("Info/Level");
		m_maxLevel = transform.GetChild<Text> ("Info/MaxLevel");
		m_name = transform.GetChild<Text> ("Info/Name");
		m_desc = transform.GetChild<Text> ("Info/Text");
		m_unlockInfo = transform.GetChild<RectTransform> ("Info/UnLockInfo");
		// Returning false here skips base.OnInit.
		if (m_icon == null)
			return false;
		m_levelup = transform.GetChild<UIButton> ("Buttons/LevelUp");
		if (m_levelup != null) {
			// The handler receives the button's current state. "n" means enough material, which
			// m_refreshWeaponInfo sets when count >= GradeCost. Any other state only shows the
			// no-material tip.
			m_levelup.ClickAction = (string s) => {
				if (s == "n") {
					if(m_info != null){
						if(m_info.Level >= m_info.MaxLevel){
							UIFlyTips.ShowTips(sys_wp_tips_max, Color.red);
						}else{
							// After the level-up, the callback refreshes the panel, so the
							// material count and level labels update.
							WeaponCore.Instance.LevelUp(m_info.ID, ()=>{
								UIFlyTips.ShowTips(sys_wp_tips_level, Color.green);
								m_refreshWeaponInfo();
							});
						}
					}
				} else {
					UIFlyTips.ShowTips(sys_wp_tips_no_cost, Color.red);
				}
			};
		}
		m_unlock = transform.GetChild<UIButton> ("Buttons/Unlock");
		if (m_unlock != null) {
			m_unlock.ClickAction = (string s) => {
				// Clicks do nothing unless a weapon is selected and still locked.
				if(m_info == null || !m_info.IsLock)
					return;
				// "g" is set while the unlock condition is unmet. The click closes m_win and opens
				// UIMain on panel 2, loading MainScene first if another scene is current.
				if(s == "g"){
					if(m_win != null)
						m_win.Close();
					if(!(SceneMgr.Instance.Current is MainScene)){
						SceneMgr.Instance.Open<MainScene>((MainScene main)=>{
							UIMain ui = WindowsRoot.Open<UIMain>();
							if(ui != null){
								ui.ShowPanel(2);
							}
						});
					}else{
						UIMain ui = WindowsRoot.Open<UIMain>();
						if(ui != null){
							ui.ShowPanel(2);
						}
					}
				}else{
					// Any other state ("n", condition met) unlocks the weapon and refreshes once
					// the call completes.
					if(m_info.IsLock){
						WeaponCore.Instance.Unlock(m_info.ID, ()=>{
							UIFlyTips.ShowTips(sys_player_tips_weapon_create, Color.green);
							m_refreshWeaponInfo();
						});
					}
				}
			};
		}
		m_levelupAll = transform.GetChild<UIButton> ("Buttons/LevelUpAll");
		if (m_levelupAll != null) {
			// Same checks as the single level-up, but calls LevelUpAll.
			m_levelupAll.ClickAction = (string s) => {
				if (s == "n") {
					if(m_info != null){
						if(m_info.Level >= m_info.MaxLevel){
							UIFlyTips.ShowTips(sys_wp_tips_max, Color.red);
						}else{
							WeaponCore.Instance.LevelUpAll(m_info.ID, ()=>{
								UIFlyTips.ShowTips(sys_wp_tips_level, Color.green);
								m_refreshWeaponInfo();
							});
						}
					}
				} else {
					UIFlyTips.ShowTips(sys_wp_tips_no_cost, Color.red);
				}
			};
		}
		return base.OnInit ();
	}

	/// <summary>
	/// Runs whenever the scroll view shows an item. It replaces everything under the item's "Ani"
	/// child with a new instance of the weapon's animation prefab.
	/// </summary>
	void m_showWeaponAni(XScrollItem item)
	{
		WeaponInfo info = item.Data as WeaponInfo;
		RectTransform iconTf = item.UI;
		Transform tf = iconTf.Find ("Ani");
		if(tf != null)
		{
			tf.RemoveChilds();
			GameObject tfObj = ResourceMgr.Load<GameObject> (info.Ani);
			if(tfObj != null)
			{
				// The layer is set on the loaded prefab before instantiating, so the instance
				// starts on the same layer as its parent.
				tfObj.layer = tf.gameObject.layer;
				GameObject obj = UnityEngine.Object.Instantiate(tfObj) as GameObject;
				obj.transform.parent = tf;
				obj.transform.localPosition = Vector3.zero;
				obj.transform.localScale = Vector3.one;
				XYZAnimation ani = obj.GetComponentInChildren<XYZAnimation>();
				if(ani != null)
				{
					ani.Play();
					// Sorts one step above the owning window's order, recorded in OnShow, so the
					// animation draws above the panel.
					ani.SetSortingOrder(m_showOrder+1);
				}
			}
		}
	}

	/// <summary>
	/// The index of the page now starting to show becomes the selected weapon. The left arrow is
	/// hidden on the first page.
	/// </summary>
	void m_infoShowStart(int index)
	{
		if(m_infoArrawLeft != null){
			m_infoArrawLeft.gameObject.SetActive (index != 0);
		}
		XScrollItem xitem = m_panel_weapon.Get (index);
		WeaponInfo info = xitem.Data as WeaponInfo;
		m_info = info;
		m_refreshWeaponInfo ();
	}

	void m_infoShowEnd(int index)
	{
		if (m_infoArrawRight != null) {
			// Hides the right arrow on the last page, index m_infoCount - 1.
			m_infoArrawRight.gameObject.SetActive(index != (m_infoCount-1));
		}
	}

	void m_showNextWeapon(bool next = true)
	{
		if (next) {
			m_panel_weapon.ShowNext();
		} else {
			m_panel_weapon.ShowPre();
		}
	}

	/// <summary>
	/// Guards m_initWeapon so the list is built only on the first show.
	/// </summary>
	bool m_infoInited = false;
	int m_infoCount = 0;
	void m_initWeapon()
	{
		if (m_infoInited)
			return;
		if (m_panel_weapon == null)
			return;
		m_panel_weapon.Init ();
		m_panel_weapon.OnShow = m_showWeaponAni;
		m_panel_weapon.OnShowStartIndex = m_infoShowStart;
		m_panel_weapon.OnShowEndIndex = m_infoShowEnd;
		// Copies the weapons into a new list so sorting does not reorder the collection WeaponCore
		// returned. Items are added in ascending ID order.
		List<WeaponInfo> ilist = new List<WeaponInfo>(WeaponCore.Instance.GetAllWeaponInfo());
		ilist.Sort ((WeaponInfo w1, WeaponInfo w2) => {
			return w1.ID - w2.ID;
		});
		for (int i = 0; i < ilist.Count; i++) {
			m_panel_weapon.Add (ilist [i]);
		}
		// Kept for m_infoShowEnd to detect the last page.
		m_infoCount = ilist.Count;
		m_infoInited = true;
	}

	/// <summary>
	/// Sorting order of the enclosing window; it stays 0 if no Window is found in the parents.
	/// </summary>
	int m_showOrder = 0;
	protected override void OnShow ()
	{
		// Read before m_initWeapon so weapon animations get the right sorting order.
		Window win = transform.GetComponentInParent<Window>();
		if(win != null){
			m_showOrder = win.Order;
		}
		m_initWeapon ();
		// The list is filled once; a tab shown again shows its weapon as it is now.
		m_refreshWeaponInfo ();
	}

	WeaponInfo m_info;
	/// <summary>
	/// Together with m_nowLevel this caches what the level labels and attribute rows show. With the
	/// initial values 0 and null, the first selected weapon always gets built.
	/// </summary>
	WeaponInfo m_shownInfo;
	/// <summary>
	/// Does nothing until a page callback has set m_info. The locked and unlocked branches each
	/// toggle the two groups of widgets opposite ways.
	/// </summary>
	void m_refreshWeaponInfo()
	{
		if (m_info == null)
			return;
		if (m_name != null) {
			m_name.text = m_info.Name;
		}
		if (m_info.IsLock) {
			if(m_unlock != null)
				m_unlock.gameObject.SetActive(true);
			if(m_levelup != null)
				m_levelup.gameObject.SetActive(false);
			if(m_levelupAll != null)
				m_levelupAll.gameObject.SetActive(false);
			if(m_iconsGroup != null)
				m_iconsGroup.gameObject.SetActive(false);
			if(m_unlockInfo != null){
				m_unlockInfo.gameObject.SetActive(true);
				Image proFill = m_unlockInfo.GetChild<Image>("Process/Fill");
				if(proFill != null){
					float v = 0;
					// The bar shows full once the condition holds; otherwise it is CurProcess over
					// MaxProcess, e.g. 3 of 10 gives 0.3 (as a float: the two longs divided gave 0).
					if(m_info.LockCondition.Value){
						//如果满足解锁条件更新为满值
						v = 1;
					}else{
						v = ((float)m_info.LockCondition.CurProcess/m_info.LockCondition.MaxProcess);
					}
					proFill.fillAmount = v;
				}
				Text target = m_unlockInfo.GetChild<Text>("Target");
				if(target != null){
					target.text = m_info.LockCondition.Desc;
				}
			}
			// Sets the state string the unlock handler branches on: "n" unlocks, "g" sends the
			// player to the main scene.
			if(m_info.LockCondition.Value){
				if(m_unlock != null)
				{
					m_unlock.CurState = "n";
					m_unlock.Text = sys_player_btn_weapon_create;
				}
			}else{
				if(m_unlock != null){
					m_unlock.CurState = "g";
					m_unlock.Text = sys_wp_label_to_wld;
				}
				if(m_desc!= null){
					m_desc.text = sys_player_btn_create_need;
				}
			}
		} else {
			if(m_unlock != null)
				m_unlock.gameObject.SetActive(false);
			if(m_levelup != null)
				m_levelup.gameObject.SetActive(true);
			if(m_levelupAll != null)
				m_levelupAll.gameObject.SetActive(true);
			if(m_unlockInfo != null)
				m_unlockInfo.gameObject.SetActive(false);
			if(m_iconsGroup != null){
				m_iconsGroup.gameObject.SetActive(true);
				m_icon.Init();
				m_icon.Set(m_info.GradeGoods);
				// Material on hand is compared with the cost. For example, 4 held against a cost
				// of 5 paints the count red and puts both level-up buttons in state "g".
				XNumber count = Player.Current.Warehouse.Count(m_info.GradeGoods.ID);
				m_icon.SetCount(count, m_info.GradeCost);
				if(count < m_info.GradeCost){
					m_icon.CountColor = Color.red;
					if(m_levelup != null)
						m_levelup.CurState = "g";
					if(m_levelupAll != null)
						m_levelupAll.CurState = "g";
				}else{
					m_icon.CountColor = Color.white;
					if(m_levelup != null)
						m_levelup.CurState = "n";
					if(m_levelupAll != null)
						m_levelupAll.CurState = "n";
				}
			}
			if(m_desc!= null){
				m_desc.text = sys_wp_label_levelup;
			}
		}
		// Skips the label and row rebuild when the same weapon is still shown at the same level.
		if (m_nowLevel == m_info.Level && m_shownInfo == m_info)
			return;
		m_shownInfo = m_info;
		m_nowLevel = m_info.Level;
		if (m_level != null) {
			m_level.text = string.Format (sys_wp_label_level, m_nowLevel);
		}
		if (m_maxLevel != null) {
			m_maxLevel.text = string.Format(sys_wp_label_maxlevel, m_info.MaxLevel);
		}
		if (m_attrs != null) {
			// Rows are cleared and re-added, so each row is drawn again through m_showAttr using
			// the new m_nowLevel.
			m_attrs.Clear();
			for(int i=0;i < m_info.EffectsGrow.Length;i++){
				EffectInfo ef = m_info.EffectsGrow[i];
				m_attrs.Add(ef);
			}
		}
	}

	void m_showAttr(XScrollItem xitem)
	{
		if(xitem.UI != null){
			EffectInfo einfo = xitem.Data as EffectInfo;
			if(einfo == null)
				return;
			EffectDesc ep = EffectDesc.GetEffectDesc(einfo.ID);
			Text desc = xitem.UI.GetChild<Text>("Desc");
			if(desc != null)
			{
				desc.text = ep.Name;
			}
			Text val = xitem.UI.GetChild<Text>("Value");
			if(val != null)
			{
				// Total value is the per-level value times the current level, so 12 per level at
				// level 3 shows 36.
				val.text = ep.ValueString(einfo.Value * m_nowLevel);
			}
			Text add = xitem.UI.GetChild<Text>("Add");
			if(add != null){
				string desc2 = string.Empty;
				// At max level the column shows MAX in red. Otherwise it shows, in green, the
				// per-level gain the next level adds.
				if(m_info.Level >= m_info.MaxLevel)
				{
					desc2 = "MAX";
					add.text = desc2;
					add.color = Color.red;
				}else{
					desc2 = string.Format("(升級{0})",ep.ValueString(einfo.Value));
					add.text = desc2;
					add.color = Color.green;
				}
			}
		}
	}
}
