/*
 * Maps a player skill id to an object that shows the skill's visual effect in the main scene,
 * falling back to a base view whose Start, Done, Update and Clear do nothing. Each concrete view
 * lazily finds or creates a named root under the scene and reuses or instantiates a looping
 * XYZAnimation as its child. It shows the effect only while the skill's State is Active. Start
 * places and plays the effect, Done calls Clear, and Clear hides the root and stops the animation,
 * so a view can be started again afterwards. View_MultyClone also copies the player sprite into a
 * tinted clone and pulses its scale from a per-frame timer.
 */
using System;
using UnityEngine;

public class PlayerSkillView : ISkillPerform
{
    protected PlayerSkillView() { }

    public static PlayerSkillView GetSkillView(int id)
    {
        if(id == 10001)//"multy_power" > 分身(点击和离线收益增多)
        {
            return new View_MultyPower();
        }
        else if(id == 10002)//"multy_clone" > 分身修炼效果增多
        {
            return new View_MultyClone();
        }
        else if(id == 10003)//"crit" > 灵气暴击
        {
            return new View_Crit();
        }
        else if(id == 10004)//"skill_speed" > 灵力顿悟(提高修炼速度)                            
        {
            return new View_SkillSpeed();
        }
        else if(id == 10005)//"base_power" > 灵力基础(提高点击所得修为)                          
        {
            return new View_BasePower();
        }
        else if(id == 10006)//"tap_dao" > 点击修炼，可以产生灵气
        {
            return new View_TapDao();
        }
        return new PlayerSkillView();
    }

    public virtual void Start(SkillBaseInfo skill) { }
    public virtual void Done(SkillBaseInfo skill)  { }
    public virtual void Update(SkillBaseInfo skill){ }
    public virtual void Clear() {}
}


public class View_BasePower : PlayerSkillView
{

    Transform m_root;
    XYZAnimation m_practiceAni;
    bool m_inited = false;
    public View_BasePower()
    {

    }

    void m_init()
    {
        if(m_inited)
            return;
        // Looked up by name first, so an effect left under a reused root is not duplicated; a new
        // one gets the same name for later lookups.
        m_practiceAni = m_root.GetChild<XYZAnimation>("Process_End");
        if(m_practiceAni == null)
        {
            var xyz = ResourceMgr.LoadPrefab<XYZAnimation>("Process_End");
            m_practiceAni = GameObject.Instantiate<XYZAnimation>(xyz);
            m_practiceAni.Loop = AnimationLoopType.Loop;
            m_practiceAni.transform.parent = m_root;
            m_practiceAni.Scale = new Vector3(7,14,1);
            m_practiceAni.transform.localPosition = new Vector3(0,-2.5f,-600);
            m_practiceAni.AutoPlay = false;
            m_practiceAni.Forward = false;
            m_practiceAni.name = "Process_End";
        }
        m_inited = true;
    }

    public override void Start(SkillBaseInfo skill)
    {
        if(m_root == null)
        {
            var scene = SceneMgr.Instance.LoadScene<MainScene>();
            if(scene == null)
                return;
            m_root = scene.transform.Find("skill_view_base_power");
            if(m_root == null)
            {
                var go = new GameObject("skill_view_base_power");
                m_root = go.transform;
                m_root.SetParent(scene.transform);
            }
            // The root starts hidden and is shown only once the skill is confirmed Active below.
            m_root.gameObject.SetActive(false);
        }
        // Root creation happens before the state check, so an inactive skill still leaves the
        // hidden root in place for later calls.
        if(m_root == null || skill == null || skill.State != SkillState.Active)
            return;
        m_init();
        m_root.gameObject.SetActive(true);
        m_practiceAni.Play();
    }

    public override void Done(SkillBaseInfo skill)
    {
        Clear();
    }

    public override void Clear()
    {
        if(m_root == null)
            return;
        m_root.gameObject.SetActive(false);
        if(m_practiceAni != null)
        m_practiceAni.Stop();
    }
}


public class View_Crit : PlayerSkillView
{

    Transform m_root;
    XYZAnimation m_practiceAni;
    bool m_inited = false;

    public View_Crit()
    {

    }

    void m_init()
    {
        // Unlike View_BasePower, this guard lets m_init be called before a root exists.
        if(m_root == null)
            return;

        if(m_inited)
            return;
        
        m_practiceAni = m_root.GetChild<XYZAnimation>("ShanGuang");
        if(m_practiceAni == null)
        {
            var xyz = ResourceMgr.LoadPrefab<XYZAnimation>("ShanGuang");
            m_practiceAni = GameObject.Instantiate<XYZAnimation>(xyz);
            m_practiceAni.Loop = AnimationLoopType.Loop;
            m_practiceAni.transform.parent = m_root;
            m_practiceAni.transform.localPosition = new Vector3(0,0,-600);
            m_practiceAni.AutoPlay = false;
            m_practiceAni.Forward = false;
            m_practiceAni.name = "ShanGuang";
        }
        m_inited = true;
    }

    public override void Start(SkillBaseInfo skill)
    {  
        if(skill == null || skill.State != SkillState.Active)
            return;

        // Takes the current scene instead of loading one, and returns quietly if the scene, its
        // SceneView or its PlayerMode is missing.
        var scene = SceneMgr.Instance.Current as MainScene;
        if(scene == null)
            return;

        var view = scene.SceneView;
        if(view == null)
            return;

        var mode = view.PlayerMode;
        if(mode == null)
            return;
        if(m_root == null)
        {
            m_root = scene.transform.Find("skill_view_crit");
            if(m_root == null)
            {
                var go = new GameObject("skill_view_crit");
                m_root = go.transform;
                m_root.SetParent(scene.transform);
            }
            
            m_root.gameObject.SetActive(false);
        }

        m_init();

        // Re-parented on every Start next to the current player model. The effect is then placed 5
        // units higher and 10 units lower on z than the model's ElixirUp point, in world space.
        m_root.parent = mode.ModePrefab.transform.parent;
        Vector3 pos = mode.ElixirUp.position;
        pos.y += 5f;
        pos.z  -= 10;
        m_practiceAni.transform.position = pos;
        m_root.gameObject.SetActive(true);
        m_practiceAni.Play();
    }



    public override void Done(SkillBaseInfo skill)
    {
        Clear();
    }

    public override void Clear()
    {
        if(m_root == null)
            return;
        m_root.gameObject.SetActive(false);
        
        if(m_practiceAni != null)
        m_practiceAni.Stop();
    }
}


public class View_MultyClone : PlayerSkillView
{
    Transform m_clone;
    XYZAnimation m_practiceAni;
    bool m_inited = false;
    /// <summary>
    /// Practice data from the skill's first effect parameter; when it is null, AddFlyQi falls back
    /// to FlyExp.
    /// </summary>
    PracticeInfo pInfo;
    
    /// <summary>
    /// Current clone scale, reset to 1.25 by Start and Update and shrunk toward 1.2 by m_onTimer.
    /// </summary>
    float m_cloneScale = 1.25f;
    /// <summary>
    /// Id returned by XTimer.FrameCall, kept so that Clear can cancel the per-frame callback; -1
    /// means none has been started.
    /// </summary>
    int m_timerID = -1;
    public View_MultyClone()
    {

    }

    void m_init()
    {
        if(m_clone == null)
            return;

        if(m_inited)
            return;

        
        
        m_practiceAni = m_clone.GetChild<XYZAnimation>("Process_End");
        if(m_practiceAni == null)
        {
            var xyz = ResourceMgr.LoadPrefab<XYZAnimation>("Process_End");
            m_practiceAni = GameObject.Instantiate<XYZAnimation>(xyz);
            m_practiceAni.Loop = AnimationLoopType.Loop;
            m_practiceAni.transform.parent = m_clone;
            m_practiceAni.Scale = new Vector3(8,16,1);
            m_practiceAni.transform.localPosition = new Vector3(0,0,0);
            m_practiceAni.AutoPlay = false;
            m_practiceAni.Forward = false;
            m_practiceAni.name = "Process_End";
        }
        if(m_practiceAni != null)
        {
            // Pauses itself on every frame callback, so the animation advances again only when
            // Update calls Resume.
            m_practiceAni.OnFrameCallBack = ( f ) => 
            {
                m_practiceAni.Pause();
            };
        }
        // Hidden until Start has prepared the body sprite and the skill is Active.
        m_clone.gameObject.SetActive(false);
        m_inited = true;
    }

    private void AddFlyQi()
    {
        MainScene scene = SceneMgr.Instance.Current as MainScene;
        if(scene != null)
        {
            var view = scene.SceneView;
            if(view != null)
            {
                if(pInfo != null)
                {
                    view.FlyPracticeExp(pInfo.CritType,true);
                }
                else
                {
                    view.FlyExp(false, null);
                }
            }
        }
    }

    void m_onTimer()
    {
        if(m_clone == null)
            return;
        // At 60 fps each frame removes 0.3 × 1/60 = 0.005, so 1.25 reaches 1.2 in about ten
        // frames; the last step may leave it slightly below 1.2.
        if(m_cloneScale > 1.2f)
        {
            m_cloneScale -= Time.deltaTime * 0.3f;
        }
        if(m_clone != null)
        {
            m_clone.localScale = Vector3.one * m_cloneScale;
        }
    }

    /// <summary>
    /// Follows current scene, then SceneView, then PlayerMode to the player's SpriteRenderer,
    /// returning null at the first missing link.
    /// </summary>
    SpriteRenderer m_getPlayerMode()
    {
         MainScene scene = SceneMgr.Instance.Current as MainScene;
        if(scene == null)
            return null;

        var view = scene.SceneView;
        if(view == null)
            return null;

        var mode = view.PlayerMode;
        if(mode == null)
            return null;
        var rdr = mode.SpriteRenderer;
        return rdr;
    }

    public override void Start(SkillBaseInfo skill)
    {
        if(m_clone == null)
        {
            var scene = SceneMgr.Instance.LoadScene<MainScene>();
            if(scene == null)
                return;
            
            m_clone = scene.transform.Find("skill_view_multy_clone");
            if(m_clone == null)
            {
                var go = new GameObject("skill_view_multy_clone");
                m_clone = go.transform;
                m_clone.SetParent(scene.transform);
            }
        }
        
        if(m_clone == null || skill == null || skill.State != SkillState.Active)
            return;

        // Reads the first EffectInfo; its first Params entry becomes pInfo only if it is a
        // PracticeInfo, otherwise null.
        EffectInfo eff = skill.EffectInfos[0];
        if(eff != null)
        {
            if(eff.Params != null)
            {
                pInfo = eff.Params[0] as PracticeInfo;
            }
        }
        

        m_init();
        SpriteRenderer need_instantiate = null;
        // A child named "body_<n>" marks a clone body made by an earlier Start, so it is refreshed
        // instead of copied again.
        SpriteRenderer[] srs = m_clone.GetComponentsInChildren<SpriteRenderer>();
        for(int i = 0; i < srs.Length; i++)
        {
            string name = srs[i].name;
            if(name.StartsWith("body_"))
            {
                need_instantiate = srs[i];
                break;
            }
        }

        if(need_instantiate != null)
        {
            int icon = 0;
            var ss = need_instantiate.name.Split('_');
            // Example: "body_3" parses to 3, and if the player's Mode.id is 5 the body takes the
            // current player sprite and position. A non-numeric part leaves icon at 0.
            int.TryParse(ss[1],out icon);
            //在编辑器状态下直接运行 没有main的
            if(icon != Player.Current.Mode.id)
            {
                var rdr = m_getPlayerMode();
                if(rdr == null)
                    return;
                need_instantiate.sprite = rdr.sprite;
                need_instantiate.transform.position = rdr.transform.position;
                // Keeps only the renderer's local x; y and z are zero relative to the clone root.
                Vector3 pos = new Vector3(rdr.transform.localPosition.x,0f,0f);
                need_instantiate.transform.localPosition = pos;
                need_instantiate.name = "body_" + Player.Current.Icon;
            }
            
            
        }
        

        // First use: clones the player's renderer under the root. The root moves under the
        // renderer's grandparent at local position (0, 5, 5) and scale 1.2.
        if(need_instantiate == null)
        {
            var rdr = m_getPlayerMode();
            if(rdr == null)
                return;

            m_clone.parent = rdr.transform.parent.parent;
            var need_in = GameObject.Instantiate<SpriteRenderer>(rdr,m_clone);
            need_in.name = "body_" + Player.Current.Icon;
            need_in.transform.position = rdr.transform.position;
            Vector3 pos = new Vector3(rdr.transform.localPosition.x,0f,0f);
            need_in.transform.localPosition = pos;
            pos = new Vector3(0,5,5);
            m_clone.localPosition = pos;
            m_clone.localScale = new Vector3(1.2f,1.2f,1);
			if(need_in != null)
			{
				// Tints the copy with red 1, green 0.7 and blue 0 at half alpha.
				Color c = new Color(1, 0.7f, 0, 0.5f);
				need_in.color = c;
			}
        }

        var pskill = skill as PlayerSkillInfo;
        // Frame rate comes from the skill's current effect value truncated to int; for example,
        // 12.7 gives 12 fps.
        m_practiceAni.FPS = (int)pskill.NowEffValue;
        
        m_clone.gameObject.SetActive(true);
        m_practiceAni.Play();
        m_cloneScale = 1.25f;        
        // Starts the per-frame shrink; the returned id replaces any earlier one in m_timerID.
        m_timerID = XTimer.FrameCall(m_onTimer);
    }


    public override void Update(SkillBaseInfo skill)
    {
        if(m_clone == null || skill == null || skill.State != SkillState.Active)
            return;
        // Each update sends flying experience, advances the paused animation and snaps the scale
        // back to 1.25. The timer then eases it down again, giving one pulse per update.
        AddFlyQi();
        if(m_practiceAni != null)
            m_practiceAni.Resume();

        m_cloneScale = 1.25f;     
        if(m_clone != null)
        {
            m_clone.localScale = Vector3.one * m_cloneScale;
        }

    }

    public override void Done(SkillBaseInfo skill)
    {
        Clear();
    }

    public override void Clear()
    {
        if(m_clone != null)
            m_clone.gameObject.SetActive(false);
        if(m_practiceAni != null)
            m_practiceAni.Stop(); 
        // Cancels only ids above 0; m_timerID is not reset afterwards.
        if(m_timerID > 0)
            XTimer.CancelCall(m_timerID);
    }

}
