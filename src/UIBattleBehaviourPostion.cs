/*
 * Lets the player pick a new place on the own side in battle. The constructor wires each of the
 * panel's place buttons to m_select. OnStart shows the panel with every place except the fighter's
 * own. OnSetTarget turns a tap on another own fighter into the same choice. m_select ends the
 * behaviour with Done and then sends a Position action with the chosen place to the battle.
 */
using UnityEngine.UI;
using UnityEngine;

/// <summary>
/// The player's change of position: after Start, the panel offers the five places of the own
/// side (Position/item0..4); a place, or a tap on an own fighter, is where the player moves.
/// </summary>
public class UIBattleBehaviourPostion : UIBattleBehaviour
{
    RectTransform m_panel;
    Button[] m_postions = new Button[BattleRoleManager.PositionCount];

    public UIBattleBehaviourPostion(RectTransform panel, UIBattle root, BattleCore battle, UIBattleRole self)
        : base(root, battle, self)
    {
        m_panel = panel;
        if (panel == null)
            return;
        for (int i = 0; i < m_postions.Length; i++)
        {
            Button btn = panel.GetChild<Button>("Position/item" + i);
            m_postions[i] = btn;
            // Each button gets its own copy of the index, because the loop variable itself is
            // shared by every lambda made in the loop.
            int pos = i;
            if (btn != null)
            {
                // Listeners already on the button are dropped so that a click reaches only this
                // behaviour's m_select.
                btn.onClick.RemoveAllListeners();
                btn.onClick.AddListener(() => m_select(pos));
            }
        }
    }

    protected override void OnStart()
    {
        if (m_panel != null)
            m_panel.gameObject.SetActive(true);
        for (int i = 0; i < m_postions.Length; i++)
        {
            // Only the fighter's own place is hidden: a fighter at place 2 sees items 0, 1, 3 and
            // 4.
            if (m_postions[i] != null)
                m_postions[i].gameObject.SetActive(Self != null && Self.Role != null && (int)Self.Role.position != i);
        }
    }

    protected override void OnEnd()
    {
        if (m_panel != null)
            m_panel.gameObject.SetActive(false);
    }

    protected override bool OnSetTarget(UIBattleRole target)
    {
        if (target == null || target.Role == null || Self == null || Self.Role == null || target.Role.side != Self.Role.side || target == Self)
        {
            return false;
        }
        m_select((int)target.Role.position);
        return true;
    }

    void m_select(int pos)
    {
        if (Self == null || Self.Role == null)
            return;
        BattleRole self = Self.Role;
        Done();
        Battle.SelectAction(self.BID, BattleActionType.Position, -1, pos);
    }
}
