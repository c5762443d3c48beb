/*
 * Drives the in-world status panel: map name, world time, the player's level, title and age line,
 * gold, silver and food counts, buff icons, the active task list and a workshop shortcut with its
 * production progress. OnInit runs once per window to localize format strings, find child
 * controls, load currency icons and wire buttons. OnOpen then needs a XueYuWorld as its first
 * parameter, hooks buff start and stop events and fills the task list. Values arrive two ways:
 * OnRefresh pulls everything from Player.Current and the managers, while Player_GoodsCount
 * messages either trigger that refresh or set a single counter. UIUpdate polls the workshop state.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UIScene: Window
{
	/// <summary>
	/// Each of these six fields starts as a language-table key and is overwritten in place by its
	/// localized text during the first init.
	/// </summary>
	static string sys_xueyu_date = "sys_xueyu_date";
	static string sys_time_name = "sys_time_name";
	static string sys_xueyu_player_info = "sys_xueyu_player_info";
	static string sys_uiscene_other_minfo_size_name = "sys_uiscene_other_minfo_size_name";
	static string sys_uiscene_other_minfo_move_value = "sys_uiscene_other_minfo_move_value";
	static string sys_uiscene_other_minfo_dan_value = "sys_uiscene_other_minfo_dan_value";
	static string[] hourName;
	/// <summary>
	/// Static, so localization runs once for all instances; a second pass would look up
	/// already-translated text as if it were a key.
	/// </summary>
	static bool s_initedWord = false;
	XScrollView m_taskRoot;
	Transform m_sliverRoot;
	Transform m_goldRoot;
	Transform m_foodRoot;
	Button m_taskButton;
	Button m_bodyButton;
	Button m_homeButton;
    Button m_otherPanel;
    Button m_workshop;
	void m_initWord()
	{
		if (s_initedWord)
		{
			return;
		}
		s_initedWord = true;
		sys_xueyu_date = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_xueyu_date);
		sys_time_name = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_time_name);
		sys_xueyu_player_info = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_xueyu_player_info);
        
		sys_uiscene_other_minfo_size_name = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_uiscene_other_minfo_size_name);
		sys_uiscene_other_minfo_move_value = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_uiscene_other_minfo_move_value);
		sys_uiscene_other_minfo_dan_value = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_uiscene_other_minfo_dan_value);

		// The localized time text holds entries separated by '|'; splitting gives one array
		// element per entry.
		hourName = sys_time_name.Split('|');

		UpdateRate = 5;
	}

    /// <summary>
    /// Every lookup is null-checked, so a prefab missing one of these paths only leaves that
    /// feature unwired.
    /// </summary>
    protected override bool OnInit()
    {
		m_initWord();

		m_taskRoot = UnityEx.GetChild<XScrollView>(transform, "Task/List");
		if (m_taskRoot != null)
		{
			// The scroll view calls m_showTask to fill in each item it displays.
			m_taskRoot.OnShow = m_showTask;
		}
		m_taskButton = UnityEx.GetChild<Button>(transform, "Task/Icon");
		if (m_taskButton != null) 
		{
			// Stays hidden until SetTask finds at least one task to list.
			m_taskButton.gameObject.SetActive(false);
			m_taskButton.onClick.AddListener(() =>
				{
				});
		}
		m_bodyButton = UnityEx.GetChild<Button>(transform, "Buttons/Body");
		if (m_bodyButton != null)
		{
            m_bodyButton.onClick.AddListener(() => { WindowsRoot.Open<UIPlayer1>(); });
		}

		m_otherPanel = UnityEx.GetChild<Button>(transform, "OtherInfo");
		if (m_otherPanel != null)
		{
			// Clicking anywhere on the overlay hides it; m_showMapInfo is what opens it.
			m_otherPanel.onClick.AddListener(() => { m_otherPanel.gameObject.SetActive(false); });
		}

		m_homeButton = UnityEx.GetChild<Button>(transform, "Buttons/Home");
		if (m_homeButton != null)
		{
            m_homeButton.onClick.AddListener(() => { Commands.Do(Singleton<GameCommands>.Instance._GotoMainScene); });
        }

		m_initBuffIcons();

		m_sliverRoot = UnityEx.GetChild<Transform>(transform, "Info/Sliver");
		if (m_sliverRoot != null)
		{
			var icon = UnityEx.GetChild<Image>(m_sliverRoot, "Icon");
			if (icon != null)
			{
				// Each currency slot takes its sprite from the matching goods definition; when the
				// goods or the Image is absent, the prefab's sprite stays.
				var goods = GoodsManager.Instance.Sliver;
				if (goods != null)
				{
					icon.sprite = ResourceMgr.Load<Sprite>(goods.Icon);
				}
			}
		}
        m_workshop = UnityEx.GetChild<Button>(transform, "Workshop");
        if (m_workshop != null)
        {
            // Starts hidden; UIUpdate reveals it once a workshop is unlocked. The click passes
            // m_scene, which OnOpen sets.
            m_workshop.onClick.AddListener(() => { WindowsRoot.Open<UIWorkshop>(m_scene); });
            m_workshop.gameObject.SetActive(false);
        }

		var btn = UnityEx.GetChild<Button>(transform, "Info/MapBG");
		if (btn != null)
		{
			btn.onClick.AddListener(() => { m_showMapInfo(); });
		}

		m_goldRoot = UnityEx.GetChild<Transform>(transform, "Info/Gold");
		if (m_goldRoot != null)
		{
			var icon = UnityEx.GetChild<Image>(m_goldRoot, "Icon");
			if (icon != null)
			{
				var goods = GoodsManager.Instance.Gold;
				if (goods != null)
				{
					icon.sprite = ResourceMgr.Load<Sprite>(goods.Icon);
				}
			}
		}

		m_foodRoot = UnityEx.GetChild<Transform>(transform, "Info/Food");
		if (m_foodRoot != null)
		{
			var icon = UnityEx.GetChild<Image>(m_foodRoot, "Icon");
			if (icon != null)
			{
				var goods = GoodsManager.Instance.Food;
				if (goods != null)
				{
					icon.sprite = ResourceMgr.Load<Sprite>(goods.Icon);
				}
			}
		}
        // This listener triggers a full Refresh and is added once here; OnOpen adds
        // myMessageHandle on the same message for single-counter updates.
        MessageCenter.Instance.AddListener("Player_GoodsCount", m_updateMsg);

        return base.OnInit();
    }
	/// <summary>
	/// Returns false when there is no parameter array or its first element is not a XueYuWorld.
	/// </summary>
	protected override bool OnOpen(object[] param)
	{
		if (param == null)
		{
			return false;
		}
        MessageCenter.Instance.AddListener("Player_GoodsCount", myMessageHandle);

		m_scene = GetParamAt(param, 0) as XueYuWorld;
		if (m_scene == null)
		{
			return false;
		}
        // Removing before adding keeps exactly one subscription even if OnOpen runs again before
        // OnClose.
        BuffCore.Instance.OnBuffStart -= m_addBuff;
        BuffCore.Instance.OnBuffStop -= m_delBuff;
        BuffCore.Instance.OnBuffStart += m_addBuff;
        BuffCore.Instance.OnBuffStop += m_delBuff;

		// No changed task is given, so any guide falls back to the first task in the list.
		SetTask(TaskManager.Instance.All, null);

		return true;
	}
    void m_updateMsg(GameMessage msg)
    {
        // A hidden window keeps its last values until it is refreshed again.
        if (!IsVisible)
        {
            return;
        }
        Refresh();
    }
    /// <summary>
    /// Gold is read from Player.Current.Gold, while silver and food are warehouse counts; each is
    /// cast to int for display.
    /// </summary>
    protected override void OnRefresh()
    {
		if (m_scene != null)
		{
			Where = m_scene.Name;
		}
		else
		{
			Where = string.Empty;
		}
		Time = WorldClock.Instance.Now;

		Gold = (int)Player.Current.Gold;
		Silver = (int)Player.Current.Warehouse.Count(GoodsManager.Instance.SilverID);
		Food = (int)Player.Current.Warehouse.Count(GoodsManager.Instance.FoodID);

		UpdateInfo();

		RoleName = Player.Current.Name;
    }

    /// <summary>
    /// Makes the icon container hold at least m_maxBuffIconCount children by cloning its first
    /// child as a template. It hides them all and points every icon and the Next button at the buff
    /// list window. Listeners are cleared first, so calling it again does not stack handlers.
    /// </summary>
    void m_initBuffIcons()
    {
        if (m_buffIcons == null)
        {
            m_buffIcons = UnityEx.GetChild<RectTransform>(transform,"BuffIcons/Icons");
        }
        if (m_buffIcons == null)
        {
            return;
        }
        var tnext = UnityEx.GetChild<Button>(transform, "BuffIcons/Next");
        if (tnext != null)
        {
            tnext.onClick.RemoveAllListeners();
            tnext.onClick.AddListener(() =>
                {
                    WindowsRoot.Open<UIBuffList>();
                });
            tnext.gameObject.SetActive(false);
        }
        for (int i = 0; i < m_maxBuffIconCount; ++i)
        {
            Button tb = null;
            if (i >= m_buffIcons.childCount)
            {
                // Cloning needs the container to already have at least one child to copy.
                var newobj = GameObject.Instantiate(m_buffIcons.GetChild(0).gameObject);
                newobj.transform.SetParent(m_buffIcons);
                // Reset after reparenting so the clone keeps the template's size under the
                // container.
                newobj.transform.localScale = Vector3.one;
                newobj.SetActive(false);
                tb = newobj.GetComponent<Button>();
            }
            else
            {
                var obj = m_buffIcons.GetChild(i);
                tb = obj.GetComponent<Button>();
                obj.gameObject.SetActive(false);
            }
            if (tb != null)
            {
                tb.onClick.RemoveAllListeners();
                tb.onClick.AddListener(() =>
                    {
                        WindowsRoot.Open<UIBuffList>();
                    });
            }
        }
    }
    void m_addBuff(BuffInfo b)
    {
        m_updateBuffIconsCount(true);
    }
    void m_delBuff(BuffInfo b)
    {
        m_updateBuffIconsCount(false);
    }
    /// <summary>
    /// Rebuilds the visible icons from BuffCore's full list rather than tracking the one buff that
    /// changed, and relies on the icons m_initBuffIcons created. With a limit of 5: 3 buffs show
    /// icons 0 to 2 and hide Next, while 5 or more show all five icons plus Next.
    /// </summary>
    void m_updateBuffIconsCount(bool add)
    {
        var buffs = BuffCore.Instance.GetAllBuffInfo();
        // If an added buff pushes the count past the limit, the first m_maxBuffIconCount icons and
        // Next are already showing, so nothing changes.
        if (add && buffs.Length > m_maxBuffIconCount)
        {
            return;
        }
        var tnext = UnityEx.GetChild<Button>(transform, "BuffIcons/Next");
        for (int i = 0; i < m_buffIcons.childCount; ++i)
        {
            m_buffIcons.GetChild(i).gameObject.SetActive(false);
        }
        if (tnext != null)
        {
            if (buffs == null || buffs.Length == 0 || buffs.Length < m_maxBuffIconCount)
            {
                tnext.gameObject.SetActive(false);
            }
            else
            {
                tnext.gameObject.SetActive(true);
            }
        }
        for (int i = 0; i < buffs.Length && i < m_maxBuffIconCount; ++i)
        {
            var tobj = m_buffIcons.GetChild(i);
            var icon = tobj.GetComponent<Image>();
            if (icon != null)
            {
                // A buff whose icon fails to load keeps whatever sprite that slot last showed.
                var spr = ResourceMgr.Load<Sprite>(buffs[i].Icon);
                if (spr != null)
                {
                    icon.sprite = spr;
                }
            }
            tobj.gameObject.SetActive(true);
        }
    }
	/// <summary>
	/// Undoes only OnOpen's subscriptions; the Refresh listener added in OnInit stays registered.
	/// </summary>
	protected override void OnClose()
	{
		base.OnClose();
        MessageCenter.Instance.RemoveListener("Player_GoodsCount", myMessageHandle);
        BuffCore.Instance.OnBuffStart -= m_addBuff;
        BuffCore.Instance.OnBuffStop -= m_delBuff;
	}
    /// <summary>
    /// Shows the count of the goods a Player_GoodsCount message names, without a full refresh.
    /// The message must carry exactly [GoodsItem, change]; the counter shows the count, not the change.
    /// </summary>
    void myMessageHandle(GameMessage msg)
    {
        if (msg.Name == "Player_GoodsCount")
        {
            if (msg.Param == null)
            {
                return;
            }
            if (msg.Param.Length != 2)
            {
                return;
            }
            var goods = msg.Param[0] as GoodsItem;
            if (goods == null)
            {
                return;
            }
            // Gold is held on the player directly and other goods in the warehouse; goods other
            // than food, silver and gold change no counter.
            int num = goods.ID == GoodsManager.Instance.GoldID ? (int)Player.Current.Gold : (int)Player.Current.Warehouse.Count(goods.ID);
            if (goods.ID == GoodsManager.Instance.FoodID)
            {
                Food = num;
            }
            else if (goods.ID == GoodsManager.Instance.SilverID)
            {
                Silver = num;
            }
            else if (goods.ID == GoodsManager.Instance.GoldID)
            {
                Gold = num;
            }
        }
    }
	private XueYuWorld m_scene;
    private RectTransform m_buffIcons;
    private int m_maxBuffIconCount = 5;
	/// <summary>
	/// Looked up on every access rather than cached, like the other *Ctrl getters below.
	/// </summary>
	public Text InfoCtrl
	{
		get
		{
			return UnityEx.GetChild<Text>(transform, "Info/Info");
		}
	}
	/// <summary>
	/// Fills the localized info format with level, level title, coloured age in years and body
	/// level, in that argument order.
	/// </summary>
	public void UpdateInfo()
	{
		long lv = Player.Current.Level;
		long year = Player.Current.Age.YearCount;

		var lvName = Configs<LevelNameConfigs, LevelNameConfig>.Instance.GetByLevel(lv);

		// The question marks show when no title row exists for the level; "no cfg???" shows when
		// the row lacks a title.
		var str = lvName == null ? "?????" : lvName.Get<string>("title", "no cfg???");

		var ctrl = InfoCtrl;
		if (ctrl != null)
		{
			string yearStr = string.Empty;
			// Age as a fraction of lifespan picks the colour: age 60 of 100 gives 0.6, green; 80
			// gives 0.8, orange; 90 gives 0.9, red with a whole-number percentage appended in
			// brackets.
			float agePer = ((float)Player.Current.Age.Value) / ((float)Player.Current.Life.Value);
			if (agePer <= 0.7f)
			{
				yearStr = string.Format("<color=#00ff00ff>{0}</color>", year);
			}
			else if (agePer <= 0.85f)
			{
				yearStr = string.Format("<color=#ff9900ff>{0}</color>", year);
			}
			else
			{
				yearStr = string.Format("<color=#ff0000ff>{0}[{1:P0}]</color>", year, agePer);
			}

            ctrl.text = string.Format(sys_xueyu_player_info
                , lv
			    , str
                , yearStr
                , PlayerBodyCore.Instance.Level);
		}
	}
	/// <summary>
	/// Write-only; does nothing if the map-name text is missing.
	/// </summary>
	public string Where
	{
		set
		{
			var where = WhereCtrl;
			if (where == null)
			{
				return;
			}

			where.text = value;
		}
	}
	public Text WhereCtrl
	{
		get
		{
			return UnityEx.GetChild<Text>(transform, "Info/MapName");
		}
	}
	public WorldTime Time
	{
		set
		{
			// A negative time is ignored and the previous date text stays.
			if (value.Value < 0)
			{
				return;
			}
			var timeUI = UnityEx.GetChild<Text>(transform, "Info/Date");
			if (timeUI == null)
			{
				return;
			}
            timeUI.text = WorldTimeString.String(value, false);
		}
	}
	public Text FoodCtrl
	{
		get
		{
			return UnityEx.GetChild<Text>(transform, "Info/Food/Num");
		}
	}
	public int Food
	{
		set
		{
			var ui = FoodCtrl;
			if (ui == null)
			{
				return;
			}
			ui.text = value.ToString();
		}
	}
	public Text RoleNameCtrl
	{
		get
		{
			return UnityEx.GetChild<Text>(transform, "Info/Name");
		}
	}

	public string RoleName
	{
		set
		{
			var ui = RoleNameCtrl;
			if (ui == null)
			{
				return;
			}
			ui.text = value;
		}
	}

	public Text SilverCtrl
	{
		get
		{
			return UnityEx.GetChild<Text>(transform, "Info/Sliver/Num");
		}
	}
	public int Silver
	{
		set
		{
			var ui = SilverCtrl;
			if (ui == null)
			{
				return;
			}
			ui.text = value.ToString();
		}
	}

	public Text GoldCtrl
	{
		get
		{
			return UnityEx.GetChild<Text>(transform, "Info/Gold/Num");
		}
	}
	public int Gold
	{
		set
		{
			var ui = GoldCtrl;
			if (ui == null)
			{
				return;
			}
			ui.text = value.ToString();
		}
	}
	/// <summary>
	/// Wraps the description in a colour tag: green with a suffix for finished tasks, red with a
	/// suffix for failed ones, white otherwise. Main and branch tasks also get a prefix.
	/// </summary>
	string getTaskDesc(TaskInfo t)
	{
		string color;
		string extend = string.Empty;
		if (t.State == TaskState.Finish)
		{
			color = "<color=#00ff00ff>";
			extend = "(领奖)";
		}
		else if (t.State == TaskState.Failed)
		{
			color = "<color=#ff0000ff>";
			extend = "(失败)";
		}
		else
		{
			color = "<color=#ffffffff>";
		}

		string desc = t.Desc;
		if (t.Type == TaskType.Main)
		{
			desc = "主·" + desc ;
		}
		else if (t.Type == TaskType.Branch)
		{
			desc = "支·" + desc;
		}
		return color + desc + extend + "</color>";
	}

	/// <summary>
	/// Main tasks move to sibling index 1 and all others to the end, so main tasks come ahead of
	/// the rest.
	/// </summary>
	void m_showTask(XScrollItem item)
	{
		var task = item.Data as TaskInfo;
		var UI = item.UI;
		var btn = UI.GetComponent<Button>();
		if (task.Type == TaskType.Main)
		{
			UI.SetSiblingIndex(1);
		}
		else
		{
			UI.SetAsLastSibling();
		}
		// Clearing first keeps one click handler per item if this UI is shown again for another
		// task.
		btn.onClick.RemoveAllListeners();
		btn.onClick.AddListener(() =>
			{
				TaskManager.Instance.CheckTaskAction(task.ID);
			});

		UI.gameObject.SetActive(true);
		var ui = UnityEx.GetChild<Text>(UI, "Text");
		ui.text = getTaskDesc(task);
		ui.raycastTarget = true;

		// Runs after the text changes so the background fits the new description.
		var bgSize = UnityEx.GetChild<UIAutoResize>(UI, "BG");
		if (bgSize != null)
		{
			bgSize.Resize();
		}
	}
	/// <summary>
	/// Rebuilds the list with only tasks in the Begin, Finish or Failed state, and shows the task
	/// button only when at least one was added.
	/// </summary>
	public void SetTask(TaskAgent[] tasks, TaskInfo change)
	{
		if (m_taskRoot == null)
		{
			return;
		}
		m_taskRoot.Clear();
		if (tasks == null)
		{
			return;
		}
		bool hasTask = false;
		for (int i = 0; i < tasks.Length; ++i)
		{
			var task = tasks[i];
			if (task.State == TaskState.Begin
				|| task.State == TaskState.Finish
				|| task.State == TaskState.Failed)
			{
				m_taskRoot.Add(tasks[i]);
				hasTask = true;
			}
		}
		if (m_taskButton != null)
		{
			m_taskButton.gameObject.SetActive(hasTask);
		}
		// When guidance is on, guides the changed task, or tasks[0] if none is given, when it has
		// just begun with no progress or is finished. tasks[0] is used even if the filter above
		// skipped it.
		if (hasTask && TaskManager.Instance.ShowGuide)
		{
			TaskInfo t = change;
			if (t == null)
			{
				t = tasks[0];
			}
			if (t.State == TaskState.Begin && t.CurProcess == 0)
			{
				TaskManager.Instance.Guide(t.ID);
			}
			else if (t.State == TaskState.Finish)
			{
				TaskManager.Instance.Guide(t.ID);
			}
		}
	}

	public void OnGoodsChange(GoodsItem goods, int changeCount)
	{
	}
	/// <summary>
	/// Linear search by ID over the displayed items; returns null when none match.
	/// </summary>
	public Transform GetTaskTransform(string id)
	{
		foreach (var item in m_taskRoot.GetAllItems())
		{
			var task = item.Data as TaskInfo;
			if (task.ID == id)
			{
				return item.UI;
			}
		}
		return null;
	}


	public void ShowTask(bool show)
	{
		Transform child = transform.Find("Task");
		if (child == null)
		{
			return;
		}
		child.gameObject.SetActive(show);
	}

	public void ShowTime(bool show)
	{
		Transform child = transform.Find("Info/Date");
		if (child == null)
		{
			return;
		}
		child.gameObject.SetActive(show);
	}
	public void ShowInfo(bool show)
	{
		Transform child = transform.Find("Info");
		if (child == null)
		{
			return;
		}
		child.gameObject.SetActive(show);
	}
	public void ShowInfo_Where(bool show)
	{
		Transform child = transform.Find("Info/MapName");
		if (child == null)
		{
			return;
		}
		child.gameObject.SetActive(show);
	}
	/// <summary>
	/// Toggles silver and gold only; food has its own ShowMoney_Food.
	/// </summary>
	public void ShowMoney(bool show)
	{
		ShowMoney_Silver(show);
		ShowMoney_Gold(show);
	}
	public void ShowMoney_Food(bool show)
	{
		Transform child = transform.Find("Info/Food");
		if (child == null)
		{
			return;
		}
		child.gameObject.SetActive(show);
	}

	public void ShowMoney_Silver(bool show)
	{
		Transform child = transform.Find("Info/Sliver");
		if (child == null)
		{
			return;
		}
		child.gameObject.SetActive(show);
	}

	public void ShowMoney_Gold(bool show)
	{
		Transform child = transform.Find("Info/Gold");
		if (child == null)
		{
			return;
		}
		child.gameObject.SetActive(show);
	}

	/// <summary>
	/// Fills and opens the overlay with facts about m_scene, so the window must have been opened
	/// with a world first.
	/// </summary>
	private void m_showMapInfo()
	{
		if (m_otherPanel == null)
		{
			return;
		}
		Transform mapPanel = UnityEx.GetChild<Transform>(m_otherPanel.transform, "MapInfo");
		if (mapPanel == null)
		{
			return;
		}
		m_otherPanel.gameObject.SetActive(true);

		var widthInfo = UnityEx.GetChild<Text>(mapPanel, "Width/Value");
		if (widthInfo != null)
		{
			// Size shows metres, then tiles: a width of 40 tiles at 10 metres each formats as 400
			// and 40.
			widthInfo.text = string.Format(sys_uiscene_other_minfo_size_name, m_scene.Width * m_scene.TileWidthMeter, m_scene.Width);
		}

		var heightInfo = UnityEx.GetChild<Text>(mapPanel, "Height/Value");
		if (heightInfo != null)
		{
			heightInfo.text = string.Format(sys_uiscene_other_minfo_size_name, m_scene.Height * m_scene.TileWidthMeter, m_scene.Height);
		}

		var foodCost = UnityEx.GetChild<Text>(mapPanel, "FoodCost/Value");
		if (foodCost != null)
		{
			var food = GoodsManager.Instance.Food;
			foodCost.text = string.Format(sys_uiscene_other_minfo_dan_value, food.Name, m_scene.FoodCost);
		}

		var moveCost = UnityEx.GetChild<Text>(mapPanel, "MoveCost/Value");
		if (moveCost != null)
		{
			// MoveStepTime counts hours: a value of 2 becomes two WorldClock.OneHour units, shown
			// next to the tile width as the time for one step.
			WorldTime t = (WorldTime)(m_scene.MoveStepTime * WorldClock.OneHour);
			moveCost.text = string.Format(sys_uiscene_other_minfo_move_value, m_scene.TileWidthMeter, WorldTimeString.String(t, true));
		}

		var otherCost = UnityEx.GetChild<Text>(mapPanel, "OtherCost/Value");
		if (otherCost != null)
		{
			// The same step time multiplied by the scene's TimeScale.
			WorldTime t = (WorldTime)(m_scene.TimeScale * m_scene.MoveStepTime* WorldClock.OneHour);
			otherCost.text = WorldTimeString.String(t, true);
		}

		var mapDesc = UnityEx.GetChild<Text>(mapPanel, "Desc/Desc");
		if (mapDesc != null)
		{
			mapDesc.text = m_scene.Desc;
		}
	}

    /// <summary>
    /// The unlock state is checked only while the button is hidden, so once shown it stays shown.
    /// </summary>
    protected override void UIUpdate()
    {
        if (m_workshop != null)
        {
            if (!m_workshop.gameObject.activeSelf)
            {
                if (WorkshopManager.Instance.UnlockCount > 0)
                {
                    m_workshop.gameObject.SetActive(true);
                }
                else
                {
                    m_workshop.gameObject.SetActive(false);
                }
            }

            var cd = UnityEx.GetChild<Image>(m_workshop.transform, "CD");
            if (cd != null)
            {
                // The fill grows as production time runs out: 30 left of 120 gives 1 - 0.25 =
                // 0.75.
                float per = 1 - (WorkshopManager.Instance.ProductingTimeLeft * 1.0f / WorkshopManager.Instance.ProductionDeltaTime);
                cd.fillAmount = per;
            }
        }
    }
}
