/*
 * Drives a summon action through a panel with five position buttons. OnStart shows the panel and
 * marks each slot on the caster's side. An empty or dead slot is white and opens an immortal
 * selection window when clicked; an occupied slot is gray. Choosing an unlocked immortal ends the
 * action with Done and sends a CallImmortal action for the clicked slot. OnEnd hides the panel and
 * closes the selection window. The panel's own button cancels the action.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 战斗召唤行为
/// </summary>
public class UIBattleBehaviourCall : UIBattleBehaviour
{

    /// <summary>
    /// 面板
    /// </summary>
    private RectTransform m_callPanel;

    /// <summary>
    /// 宠物
    /// </summary>
    private UIButton m_callPet;

    /// <summary>
    /// 仙宠 
    /// </summary>
    private UIButton m_callImm;

    /// <summary>
    /// 位置
    /// </summary>
    Button[] m_postions = new Button[5];

    /// <summary>
    /// Index of the highlighted slot, or -1 when none is highlighted; m_selectImmortal sends it as
    /// the summon position.
    /// </summary>
    int m_selectPos = -1;
    /// <summary>
    /// 0 after the pet button is chosen and 1 after the immortal button; OnStart resets it to 0.
    /// </summary>
    int m_callType = 0;

    int m_timerID = 0;

    /// <summary>
    /// 构造
    /// </summary>
    /// <param name="callpanel">Panel</param>
    public UIBattleBehaviourCall(RectTransform callpanel,UIBattle root, BattleCore battle, UIBattleRole self) :
        base(root, battle, self)
    {
        // With a null panel every field stays null, and later code checks each one before using
        // it.
        if (callpanel == null)
            return;
        m_callPanel = callpanel;
        Button callbtn = callpanel.GetComponent<Button>();
        if (callbtn != null)
        {
            callbtn.onClick.RemoveAllListeners();
            callbtn.onClick.AddListener(Cancel);
        }
        for (int i = 0; i < 5; i++)
        {
            Button btn = callpanel.GetChild<Button>("Position/item" + i);               
            m_postions[i] = btn;               
        }
        m_callPet = callpanel.GetChild<UIButton>("Type/Pet");
        if (m_callPet != null)
        {
            // The handler acts only in state "n": it marks its own button "s" and the other type
            // button "n", so the two buttons work as a pair. Both are hidden right after setup.
            m_callPet.ClickAction = (s) =>
            {
                if (s == "n")
                {
                    m_callPet.CurState = "s";
                    m_callType = 0;
                    if (m_callImm != null)
                        m_callImm.CurState = "n";
                }
            };
            m_callPet.gameObject.SetActive(false);
        }
        m_callImm = callpanel.GetChild<UIButton>("Type/Immortal");
        if (m_callImm != null)
        {
            m_callImm.ClickAction = (s) =>
            {
                if (s == "n")
                {
                    m_callImm.CurState = "s";
                    m_callType = 1;
                    if (m_callPet != null)
                        m_callPet.CurState = "n";
                }
            };
            m_callImm.gameObject.SetActive(false);
        }
    }

    private void m_setPostionColor(int index, Color c)
    {
        // Out-of-range indexes are ignored, so clearing a highlight while m_selectPos is -1 has no
        // effect.
        if (index < 0 || index >= 5)
            return;
        Button btn = m_postions[index];
        if (btn != null)
        {
            Image img = btn.transform.GetChild<Image>("Role");
            if (img != null)
            {
                img.color = c;
            }
        }
    }

    protected override void OnStart()
    {
        if (Battle == null)
            return;
        if (m_callPanel != null)
            m_callPanel.gameObject.SetActive(true);
        // Roles are matched to slots by index, and a slot past the end of the array counts as
        // empty.
        var roles = Battle.RoleManager.SideRoles(Self.Role.side);
        for (int i = 0; i < 5; ++i)
        {
            Button btn = m_postions[i];
            if (btn == null)
                continue;
            BattleRole role = i < roles.Length ? roles[i] : null;
            btn.gameObject.SetActive(true);
            // Old listeners are removed on every start, so opening the panel again does not stack
            // click handlers.
            btn.onClick.RemoveAllListeners();

            UIText text = btn.transform.GetChild<UIText>("UIText");
            if (role == null || role.IsDead)
            {
                m_setPostionColor(i, Color.white);
                // Copies the loop index, so each closure keeps its own slot.
                int indexPos = i;
                btn.onClick.AddListener(() =>
                {
                    // Example: with slot 1 highlighted, a click on slot 3 turns slot 1 white and
                    // slot 3 green, and m_selectPos becomes 3.
                    if (m_selectPos != indexPos)
                    {
                        Button b = m_postions[indexPos];
                        if (b != null)
                        {
                            m_setPostionColor(m_selectPos, Color.white);
                        }
                    }
                    m_selectPos = indexPos;
                    m_setPostionColor(m_selectPos, Color.green);
                    var selectImmWindow = WindowsRoot.Open<UISelectImmortal>(Battle);
                    selectImmWindow.OnSelect = m_selectImmortal;
                });
                if (text != null)
                {
                    text.text = "点击召唤";
                    text.color = Color.green;
                }
            }
            else
            {
                m_setPostionColor(i, Color.gray);
                if (text != null)
                {
                    text.text = "不可召唤";
                    text.color = Color.gray;
                }
            }
            // This runs on every iteration, so no slot is selected when OnStart finishes.
            m_selectPos = -1;
        }
        if (m_callPet != null)
        {
            m_callPet.CurState = "s";
        }
        if (m_callImm != null)
        {
            m_callImm.CurState = "n";
        }
        m_callType = 0;
    }

    protected override void OnEnd()
    {
        if (m_callPanel != null)
            m_callPanel.gameObject.SetActive(false);
        WindowsRoot.Close<UISelectImmortal>();
    }

    private void m_selectImmortal(ImmortalInfo info)
    {
        // A locked immortal is ignored, and the panel stays open for another choice.
        if (info.IsLock)
            return;
        BattleRole self = Self.Role;        
        // Done runs before SelectAction, so the panel and window close and UIRoot gets true before
        // the summon is sent with the selected slot and the caster's side.
        Done();
        Battle.SelectAction(self.BID, BattleActionType.CallImmortal, -1, info.ID, m_selectPos,self.side);
    }
}
