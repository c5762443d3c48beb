/*
 * Shows a maze stage's details and lets the player search it or fight in it. OnOpen takes the Maze
 * from the first open parameter, and every handler returns early while that maze is null.
 * OnRefresh copies the maze's enemies, progress, power, costs and rewards into the widgets. The
 * search and fight buttons pass Refresh to the maze as a callback, so the window redraws once the
 * action completes. UIUpdate runs periodically and switches the search button between its label
 * and a countdown to the next allowed search.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMazeInfo : Window
{
    Button btnSerch;
    Button btnFight;
    Text txtTitle;
    Text txtIndex;
    Text txtPower;
    Text txtDesc;
    XScrollView m_rewardList;

    /// <summary>
    /// There are five fixed enemy slots, filled in OnInit from children item0 to item4. A slot
    /// stays null when its child is missing.
    /// </summary>
    EnemyInfo[] m_enemyRoles = new EnemyInfo[5];

    /// <summary>
    /// These fields are static, so the lookup runs once per process. After it runs, uimaze_process
    /// and uimaze_power hold localized format strings instead of their lookup keys.
    /// </summary>
    static bool s_initedWord = false;
    static string uimaze_process = "uimaze_process";
    static string uimaze_power = "uimaze_power";
    void m_initWord()
    {        
        // This guard matters because a second pass would look up the already translated text as if
        // it were a key.
        if (s_initedWord)
        {
            return;
        }
        s_initedWord = true;
        uimaze_process = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(uimaze_process);
        uimaze_power = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(uimaze_power);        
    }

    protected override bool OnInit()
    {
        m_initWord();
        btnSerch = transform.GetChild<Button>("Button/Serch");
        if (btnSerch != null)
        {
            btnSerch.onClick.AddListener(m_serch);
        }
        btnFight = transform.GetChild<Button>("Button/Fight");
        if (btnFight != null)
        {
            btnFight.onClick.AddListener(m_fight);
        }
        txtTitle = transform.GetChild<Text>("Title");
        txtIndex = transform.GetChild<Text>("Index");
        txtPower = transform.GetChild<Text>("Power");
        txtDesc = transform.GetChild<Text>("Desc");
        m_rewardList = transform.GetChild<XScrollView>("Icons");
        if (m_rewardList != null)
        {
            m_rewardList.OnShow = m_showIcon;
        }
        Button btnClose = transform.GetChild<Button>("Close");
        if (btnClose != null)
        {
            btnClose.onClick.AddListener(Close);
        }

        // A missing child leaves its slot null, and OnRefresh skips null slots.
        for (int i = 0; i < 5; ++i)
        {
            Transform child = transform.GetChild<Transform>("AreaEnemy/Position/item" + i);
            if (child != null)
            {
                m_enemyRoles[i] = new EnemyInfo(child);
            }
            else {
                m_enemyRoles[i] = null;
            }
        }        

        UpdateRate = 1;

        return true;
    }

    protected override void OnBack()
    {
        Close();
    }

    private void m_serch()
    {
        if (m_maze == null)
        {
            return;
        }
        // Refresh is passed as the completion callback, so progress and costs redraw after the
        // search.
        m_maze.Serch(Refresh);
    }

    private void m_fight()
    {
        if (m_maze == null)
        {
            return;
        }
        // The window redraws only when the callback reports true. On a false result the displayed
        // state is kept.
        m_maze.StartBattle((w) =>
        {
            if (w)
            {
                Refresh();
            }
        });
    }

    void m_showIcon(XScrollItem item)
    {
        UIIcon icon = item.UI.GetComponent<UIIcon>();
        if (icon == null)
        {
            return;
        }
        icon.Init();
        // Data is always a GiftItemInfo, because OnRefresh adds only reward entries to this list.
        GiftConfig.GiftItemInfo giftItem = (GiftConfig.GiftItemInfo)item.Data;
        GoodsItem gi = GoodsManager.Instance.Get(giftItem.goodsid, giftItem.param);
        icon.Set(gi, giftItem.count);
    }

    Maze m_maze = null;
    protected override bool OnOpen(params object[] param)
    {        
        // A missing or non-Maze first parameter makes the open fail, and m_maze stays null.
        m_maze = GetParamAt(param, 0) as Maze;
        if (m_maze == null)
        {
            return false;
        }
        return true;
    }

    protected override void OnRefresh()
    {
        if (m_maze == null)
        {
            return;
        }
        IBattleRole[] battleRoles = m_maze.BattleRoles;
        XNumber power = m_maze.Power;
        if (battleRoles != null)
        {
            // Slots past the end of battleRoles are cleared. For example, with 3 roles, slots 0 to
            // 2 show them and slots 3 and 4 get SetRole(null). When battleRoles is null, every
            // slot keeps its previous role.
            for (int i = 0; i < m_enemyRoles.Length; ++i)
            {
                EnemyInfo enemy = m_enemyRoles[i];
                if (enemy == null)
                {
                    continue;
                }
                if (i >= battleRoles.Length)
                {                    
                    enemy.SetRole(null);
                }
                else {
                    enemy.SetRole(battleRoles[i]);
                }
            }
        }
        if (txtTitle != null)
        {
            txtTitle.text = m_maze.Name;
        }
        if (txtDesc != null)
        {
            txtDesc.text = m_maze.Desc;
        }
        if (txtIndex != null)
        {
            // uimaze_process is filled with current and maximum progress, for example 2 and 10.
            txtIndex.text = string.Format(uimaze_process, m_maze.CurProcess, m_maze.MaxProcess);
        }
        if (txtPower != null)
        {
            txtPower.text = string.Format(uimaze_power, ShowNumber.ToString(power, true));
        }

        // This is true when the warehouse holds less food than m_maze.Cost. Both cost labels then
        // turn red.
        bool isEnough = Player.Current.Warehouse.Count(GoodsManager.Instance.FoodID) < m_maze.Cost;
        if (btnSerch != null)
        {
            // Search is offered only once progress has passed the first step, so it is hidden
            // while CurProcess is 1 or less.
            btnSerch.gameObject.SetActive(m_maze.CurProcess > 1);
            Text txtCost = btnSerch.transform.GetChild<Text>("Cost/Num");
            if (txtCost != null)
            {
                txtCost.text = m_maze.Cost.ToString();
                if (isEnough)
                {
                    txtCost.color = Color.red;
                }
                else
                {
                    txtCost.color = Color.white;
                }
            }
        }
        if (btnFight != null)
        {
            // Fight stays available while CurProcess has not exceeded MaxProcess.
            btnFight.gameObject.SetActive(m_maze.CurProcess <= m_maze.MaxProcess);
            Text txtCost = btnFight.transform.GetChild<Text>("Cost/Num");
            if (txtCost != null)
            {
                txtCost.text = m_maze.Cost.ToString();
                if (isEnough)
                {
                    txtCost.color = Color.red;
                }
                else
                {
                    txtCost.color = Color.white;
                }
            }
        }

        // The list is cleared before every rebuild so rewards are not duplicated across refreshes.
        if (m_rewardList != null)
        {
            m_rewardList.Clear();
        }
        GiftConfig gift = m_maze.Reward;
        if (gift != null)
        {
            // Normal rewards are added first and random rewards after them, and the list shows
            // them in that order.
            for (int i = 0; i < gift.NormalReward.Count; ++i)
            {
                GiftConfig.GiftItemInfo item = gift.NormalReward[i];
                m_rewardList.Add(item);
            }
            for (int i = 0; i < gift.RandomReward.Count; ++i)
            {
                GiftConfig.GiftItemInfo item = gift.RandomReward[i];
                m_rewardList.Add(item);
            }
        }       
    }

    protected override void UIUpdate()
    {
        if (m_maze == null)
        {
            return;
        }
        // No countdown is drawn while the search button is hidden, because CurProcess is 1 or
        // less.
        if (btnSerch == null || m_maze.CurProcess <= 1)
        {
            return;
        }
        long nextTime = m_maze.NextSerchTime;
        // The remaining time uses the same units as DateTimeManager.Now. For example, a next time
        // of 1000 and a now of 940 leaves 60, so the countdown shows. At 0 or below, the plain
        // label shows instead.
        long leftTimeLong = nextTime - DateTimeManager.Now;
        Text txt = btnSerch.transform.GetChild<Text>("Text");
        Text txtTime = btnSerch.transform.GetChild<Text>("Time");
        if (leftTimeLong <= 0)
        {
            if (txt != null)
            {
                txt.gameObject.SetActive(true);
            }
            if (txtTime != null)
            {
                txtTime.gameObject.SetActive(false);
            }
        }
        else {
            if (txt != null)
            {
                txt.gameObject.SetActive(false);
            }
            if (txtTime != null)
            {
                txtTime.gameObject.SetActive(true);
                txtTime.text = Utils.DataTime(leftTimeLong);
            }
        }
    }
}
