/*
 * Workshop production window. A row of tabs, one per unlocked workshop config, chooses which
 * workshop's production agents fill a scroll list. Each list row shows the product icon, then
 * either the assigned people with add and subtract buttons or the unlock level, plus the required
 * materials compared against warehouse stock. OnOpen builds the tabs and clicks the selected one,
 * which runs m_showProductionItems to refill the list; the list calls m_showFormula for every row.
 * WorkshopManager's production event refreshes the list with m_showTips raised so rows float a
 * "+count" tip. Update draws the shared production timer every frame.
 */
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using UnityEngine;

public class UIWorkshop : Window
{
    XScrollView m_list;
    Text m_timeDesc;
    Text m_idlePeopleCount;
    Image m_timeBar;
    /// <summary>
    /// Resting position of each row's Tips label, read from the list template before the label is
    /// hidden. The float animation starts from this point and returns to it.
    /// </summary>
    Vector2 m_tipsPos;
    Transform m_tableButtonRoot;
    /// <summary>
    /// Template tab button, kept inactive and cloned once per tab.
    /// </summary>
    UIButton m_tableButtonTemp;
    Button m_prepare;
    BuildingWorkshop m_workshop;
    /// <summary>
    /// True only while onProducting refreshes the list, so float tips appear for production ticks
    /// and not for ordinary redraws.
    /// </summary>
    bool m_showTips;
    protected override bool OnInit()
    {
        m_list = transform.GetChild<XScrollView>("FormulaList");
        if (m_list != null)
        {
            // The same row builder serves both the first display and refreshes.
            m_list.OnShow = m_showFormula;
            m_list.OnRefresh = m_showFormula;
            RectTransform item = m_list.TempItem;
            if (item != null)
            {
                RectTransform tips = item.GetChild<RectTransform>("Tips");
                if (tips != null)
                {
                    m_tipsPos = tips.anchoredPosition;
                    tips.gameObject.SetActive(false);
                }
            }
        }
        m_timeDesc = transform.GetChild<Text>("Time/Time");
        m_timeBar = transform.GetChild<Image>("Time/Bar/Fill");
        m_idlePeopleCount = transform.GetChild<Text>("IdlePeople");

        m_tableButtonRoot = transform.GetChild<Transform>("Tap");
        if(m_tableButtonRoot!=null)
        {
            m_tableButtonTemp = m_tableButtonRoot.GetChild<UIButton>("Temp");
            if(m_tableButtonTemp!=null)
            {
                m_tableButtonTemp.gameObject.SetActive(false);
            }
        }

        m_prepare = transform.GetChild<Button>("Prepare");
        if(m_prepare!=null)
        {
            m_prepare.onClick.AddListener(() =>
            {
                if(m_workshop!=null)
                {
                    WindowsRoot.Open<UIPrepair>(m_workshop);
                }
            });
        }

        Button close = transform.GetChild<Button>("Close");
        close.onClick.AddListener(Close);

        // The list is refreshed on every production tick through onProducting.
        WorkshopManager.Instance.OnProducting += onProducting;

        return base.OnInit();
    }

    protected override void OnBack()
    {
        Close();
    }

    /// <summary>
    /// m_showFormula sees m_showTips as true only while this refresh call is running.
    /// </summary>
    void onProducting()
    {
        m_showTips = true;
        if(m_list!=null)
        {
            m_list.Refresh();
        }
        m_showTips = false;
    }
    void m_showFormula(XScrollItem item)
    {
        // Rows whose data isn't a production agent, or that have no UI, are left unchanged.
        WorkshopProductionAgent production = item.Data as WorkshopProductionAgent;
        RectTransform rt = item.UI;
        if(production == null || rt == null)
        {
            return;
        }

        Text oldProduction = rt.GetChild<Text>("NowProduction");
        RectTransform oldPeopel = rt.GetChild<RectTransform>("People");
        RectTransform lockRoot = rt.GetChild<RectTransform>("Unlock");
        Text tips = rt.GetChild<Text>("Tips");

        UIIcon icon = rt.GetChild<UIIcon>("Icon");
        // Stays null when the icon or the formula target is missing, which also suppresses the
        // float tip.
        GoodsItem item2Set = null;
        if(icon!=null&&production.Formula!=null&&production.Formula.Target!=null)
        {
            item2Set = GoodsManager.Instance.Get(production.Formula.Target.id);
            icon.Set(item2Set);
        }

        // Working rows show people controls and the production count. Other rows show the unlock
        // requirement instead.
        if (production.isWorking)
        {

            if (oldPeopel != null)
            {
                oldPeopel.gameObject.SetActive(true);
            }
            if(lockRoot!=null)
            {
                lockRoot.gameObject.SetActive(false);
            }

            if (oldProduction != null)
            {
                oldProduction.gameObject.SetActive(true);
                oldProduction.text = string.Format("制作数:{0}",production.NowProductionCount);
                // When the agent reports no cost, the count is drawn in red.
                if(production.isNoCost)
                {
                    oldProduction.color = Color.red;
                }
                else
                {
                    oldProduction.color = Color.white;
                }
            }
            Button add = rt.GetChild<Button>("People/Add");
            if (add != null)
            {
                // Row UIs are reused, so old listeners are removed before binding this agent.
                // Without this, one click would act on earlier agents too.
                add.onClick.RemoveAllListeners();
                add.onClick.AddListener(() =>
                {
                    // Changes one person, then refreshes the whole window so the idle count and
                    // every row update.
                    production.AddPeople(1);
                    Refresh();

                });
            }

            Button sub = rt.GetChild<Button>("People/Sub");
            if (sub != null)
            {
                sub.onClick.RemoveAllListeners();
                sub.onClick.AddListener(() =>
                {
                    production.SubPeople(1);
                    Refresh();
                });
            }

            Text numText = rt.GetChild<Text>("People/Count/Num");
            if (numText != null)
            {
                int people = production.CurPeople;
                numText.text = people.ToString();
                // Zero people is drawn in gray.
                if (people == 0)
                {
                    numText.color = Color.gray;
                }
                else
                {
                    numText.color = Color.white;
                }
            }

            if(m_showTips && tips!=null && item2Set != null)
            {
                // The tip only shows when the agent has a cost and produced more than zero.
                int count =  production.NowProductionCount;
                if(!production.isNoCost && count>0)
                {
                    tips.gameObject.SetActive(true);
                    tips.text = string.Format("{0} +{1}", item2Set.Name,  count);
                    // Animates the tip over time. The offset is 50 times the square root of Rate,
                    // so it rises fast and then slows. Example: Rate 0.25 gives 25 units up; at
                    // Rate 1 the tip resets and hides.
                    XTimeToDoBehaviour xTimeToDoBehaviour = XTimeToDoBehaviour.Attach(tips.gameObject);
                    xTimeToDoBehaviour.TimeAction((XTimeToDoBehaviour.XTimeToDoInfo info) =>
                    {
                        // The label may have been destroyed before the animation ends.
                        if (tips == null)
                        {
                            return;
                        }
                        if (info.Rate < 1)
                        {
                            float delta = 50 * Mathf.Pow(info.Rate, 0.5f);
                            Vector2 pos = new Vector2(m_tipsPos.x, m_tipsPos.y + (delta));
                            tips.rectTransform.anchoredPosition = pos;
                        }
                        else
                        {
                            tips.rectTransform.anchoredPosition = m_tipsPos;
                            tips.text = string.Empty;
                            tips.gameObject.SetActive(false);
                        }
                    }, 0, 0.03f, 1);
                }
            }
        }
        else
        {
            if (oldPeopel != null)
            {
                oldPeopel.gameObject.SetActive(false);
            }
            if (lockRoot != null)
            {
                lockRoot.gameObject.SetActive(true);
            }

            if(oldProduction!=null)
            {
                oldProduction.gameObject.SetActive(false);
            }

            Text unlock = rt.GetChild<Text>("Unlock/Desc");
            if (unlock != null)
            {
                // The format string is filled with the level that unlocks this production.
                unlock.text = string.Format("工坊{0}级开启", production.UnlockLevel);
            }

            // Locked rows never show a float tip.
            if(tips!=null)
            {
                tips.gameObject.SetActive(false);
            }
        }

        Text sources = rt.GetChild<Text>("Source");
        if (sources != null)
        {
            // Starts with the required people, then appends one colored entry per material.
            string txt = string.Format("需要:仆役{0}", production.NeedPeople);
            GoodsGroup[] sourcesgs = GoodsGroup.Abs(production.Formula.Source);
            // Material needs scale with the current production count, with a minimum of 1 so idle
            // rows show the per-unit cost. Example: source count 3 and count 4 need 12; a stock of
            // 10 turns the entry red.
            int count = production.NowProductionCount;
            if(count<1)
            {
                count = 1;
            }
            Warehouse wh = Player.Current.Warehouse;
            for (int i = 0;i< sourcesgs.Length;i++)
            {
                GoodsGroup sgs = sourcesgs[i];
                XNumber hasCount = wh.Count(sgs.id);
                XNumber needCount = sgs.count * count;
                // RRGGBBAA rich-text colors: opaque white normally, red when stock is short.
                string white = "ffffffff";
                if (hasCount < needCount)
                {
                    white = "ff0000ff";
                }
                GoodsItem goods = GoodsManager.Instance.Get(sgs.id);
                // A material with no goods entry is listed as "error".
                txt = string.Format("{0} <color=#{1}>{2}X{3}</color>",  txt, white, goods == null? "error" : goods.Name, ShowNumber.ToString(needCount, true));
            }
            sources.text = txt;
        }
    }

    protected override void OnRefresh()
    {
        if(m_idlePeopleCount!=null)
        {
            long count = WorkshopManager.Instance.PeopleIdleCount;
            m_idlePeopleCount.text = string.Format("空闲仆役:{0}", count);
        }
        if (m_list!=null)
        {
            m_list.Refresh();
        }
    }

    protected override bool OnOpen(object[] param)
    {
        // Without the tab root there is nothing to build, so OnOpen fails.
        if(m_tableButtonRoot == null)
        {
            return false;
        }
        // Parameter 0 may be either a workshop building or a world; whichever cast succeeds is
        // used.
        m_workshop = GetParamAt(param, 0) as BuildingWorkshop;
        XueYuWorld currentWrold = GetParamAt(param, 0) as XueYuWorld;
        WorkshopProductionConfig[] cfgs = WorkshopManager.Instance.GetAll();

        if (cfgs == null)
        {
            return false;
        }

        m_tableButtonRoot.RemoveChilds(m_tableButtonTemp.transform);
        List<UIButton> allBuilding = new List<UIButton>();
        // The first tab is used when no tab matches the workshop.
        int selectTab = 0;
        for(int i=0;i<cfgs.Length;i++)
        {
            WorkshopProductionConfig cfg = cfgs[i];
            if(!cfg.BUnlock)
            {
                continue;
            }
            UIButton uib = GameObject.Instantiate<UIButton>(m_tableButtonTemp, m_tableButtonRoot);
            uib.gameObject.SetActive(true);
            allBuilding.Add(uib);
            long id = cfg.ID;
            Entity tempEntity = null;
            XueYuWorld wd = null;
            // Resolves the config ID into its entity and owning world. The tab is labeled with the
            // world's name.
            XueYuCore.Instance.GetEntity(id, out tempEntity, out wd);
            if (wd != null)
            {
                uib.Text = wd.Name;
            }
            BuildingWorkshop bws = tempEntity as BuildingWorkshop;
            // When the window was opened with a world, the tab whose world matches supplies the
            // workshop.
            if (m_workshop == null && currentWrold!=null && currentWrold == wd )
            {
                m_workshop = bws;
            }
            // Clicks only act in state "n": every tab returns to "n", this one becomes "s" and the
            // list is refilled.
            uib.ClickAction = (string s) =>
            {
                if(s == "n")
                {
                    for(int u=0;u<allBuilding.Count;u++)
                    {
                        UIButton other = allBuilding[u];
                        if(other!=null)
                        {
                            other.CurState = "n";
                        }
                    }
                    uib.CurState = "s";
                    m_showProductionItems(bws, wd);
                }
            };
            if (m_workshop != null)
            {
                // selectTab indexes allBuilding rather than cfgs, because locked configs are
                // skipped.
                if(id == m_workshop.ConfigId)
                {
                    selectTab = allBuilding.Count - 1;
                }
            }
            uib.CurState = "n";
        }
        // Simulates a click on the chosen tab to fill the list.
        UIButton select = allBuilding[selectTab];
        if (select != null)
        {
            select.ClickAction("n");
        }
        return true;
    }

    void m_showProductionItems(BuildingWorkshop bws,XueYuWorld wd)
    {
        if(bws == null)
        {
            return;
        }
        m_workshop = bws;
        if (m_prepare != null)
        {
            // Prepare is shown only for an unlocked building whose state is Destroy.
            m_prepare.gameObject.SetActive(bws.BUnlock && bws.State == ConstructionState.Destroy);
        }
        // Works on a copy, so sorting doesn't reorder the building's own list.
        List<WorkshopProductionAgent> datas = new List<WorkshopProductionAgent>(bws.AllProdctionItem);

        if (m_list == null || datas == null)
        {
            return;
        }
        // Rows are ordered by ascending Index.
        datas.Sort((WorkshopProductionAgent a1, WorkshopProductionAgent a2) => ((a1.Index - a2.Index)));

        // The list is rebuilt from scratch on each tab switch.
        m_list.Clear();
        for (int i = 0; i < datas.Count; i++)
        {
            m_list.Add(datas[i]);
        }
    }

    private void Update()
    {
        // Runs every frame. The bar fill is time left divided by the interval, e.g. 15 of 60 gives
        // 0.25. The label shows the remaining value as two digits after "00:", e.g. 7 gives
        // "00:07". A negative time left leaves the text as it was.
        long deltaTime = WorkshopManager.Instance.ProductionDeltaTime;
        long lt =  WorkshopManager.Instance.ProductingTimeLeft;
        float rate = lt * 1f / deltaTime;
        if (m_timeBar != null)
        {
            m_timeBar.fillAmount = rate;
        }
        if(m_timeDesc!=null && lt >=0)
        {
            m_timeDesc.text = string.Format("生产时间 00:{0:D2}", lt);
        }
    }
}
