/*
 * Shows the entity passed as parameter 0 and, on Go, closes and asks the current XueYu world to
 * walk the player to it.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The card of a tapped entity of the XueYu map: its name, level, state and words; "Go" walks the
/// player to it and visits it.
/// </summary>
public class UIEntityInfo : Window
{
    public SceneEntity Target { get; private set; }

    public RectTransform Head { get; private set; }

    protected override bool OnInit()
    {
        base.OnInit();
        Head = transform.GetChild<RectTransform>("Head");
        transform.GetChild<Button>("Close").onClick.AddListener(Close);
        transform.GetChild<Button>("Go").onClick.AddListener(m_go);
        return true;
    }

    void m_go()
    {
        // Target and the scene are read before Close because OnClose sets Target to null.
        SceneEntity se = Target;
        XueYuScene scene = SceneMgr.Instance.Current as XueYuScene;
        Close();
        if (scene != null && scene.CurWorld != null)
            scene.CurWorld.PlayerVisitTo(se);
    }

    void m_set(string path, string value)
    {
        Text t = transform.GetChild<Text>(path);
        if (t != null)
            t.text = value;
    }

    protected override bool OnOpen(object[] param)
    {
        Target = GetParamAt(param, 0) as SceneEntity;
        // Anything but a SceneEntity in parameter 0 makes the card refuse to open.
        return Target != null;
    }

    protected override void OnRefresh()
    {
        if (Target == null)
            return;
        m_set("Head/Name", Target.Name);
        // Empty when MaxLevel is 0 or less; Level 3 of MaxLevel 10 shows as Lv.3/10.
        m_set("Level", Target.MaxLevel > 0 ? string.Format("Lv.{0}/{1}", Target.Level, Target.MaxLevel) : string.Empty);
        m_set("State", Target.StateName);
        m_set("Desc", Target.Dialog);
    }

    protected override void OnClose()
    {
        Target = null;
    }
}
