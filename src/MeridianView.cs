/*
 * Shows meridians as icons on up to three rings under a "Skills" node, and spins the rings every
 * frame. Init must run first. It finds the ring groups, detaches a template icon and builds one
 * icon per meridian. The ring is chosen from the meridian ID: above 33, 21 to 33, or up to 20.
 * Icons are named by ID, so later hurt, recover and effect calls find them by name. A ring is laid
 * out evenly again whenever its icons change, and m_meridians records which meridians already have
 * icons.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MeridianView : UpdateBehaviour
{
    /// <summary>
    /// Entry kept in m_meridians; only Info is read back, by the duplicate check in AddMeridain.
    /// </summary>
    struct MInfo
    {
        public MeridianInfo Info;
        public Transform Icon;
        public float AniTime;
    }

    private Transform m_root;
    private Transform m_meridianRoot;
    private Transform m_meridianGroup_low;
    private Transform m_meridianGroup_mid9;
    private Transform m_meridianGroup_mid;

    /// <summary>
    /// Template cloned by m_addIconView; Init detaches it from Group_Low, so it is never laid out
    /// or spun and is not removed by ClearAll.
    /// </summary>
    private Transform m_iconTmp;

    private List<MInfo> m_meridians;

    /// <summary>
    /// Ring radii in local units, passed to the layout overload of m_reset.
    /// </summary>
    private float r_low = 16f;
    private float r_mid = 11f;
    private float r_mid9 = 14f;

    private Color m_expColor = new Color(0f, 1f, 0f);

    public MeridianView()
    {
    }

    public void Init(MeridianInfo[] meridians)
    {
        m_root = transform;
        m_meridianRoot = m_root.Find("Skills");
        m_meridianGroup_low = m_meridianRoot.Find("Group_Low");
        m_meridianGroup_mid = m_meridianRoot.Find("Group_Mid");
        m_meridianGroup_mid9 = m_meridianRoot.Find("Group_Mid9");
        m_iconTmp = m_meridianGroup_low.Find("Skill");
        // Detaching before the loop keeps the template out of Group_Low's child count, so ring
        // spacing counts only real icons.
        m_iconTmp.parent = null;
        m_iconTmp.gameObject.SetActive(false);
        m_iconTmp.eulerAngles = UnityEngine.Vector3.zero;

        m_meridians = new List<MInfo>();
        for (int i = 0; i < meridians.Length; i++)
        {
            // Stops at the first locked meridian, so later entries are skipped even when unlocked.
            if (meridians[i].IsLock)
                break;
            m_meridians.Add(new MInfo() { Info = meridians[i], AniTime = 0});
            m_addIconView(meridians[i]);
        }

        // Layout runs after every icon exists, so each ring is spaced by its final child count.
        m_reset(m_meridianGroup_mid9, r_mid9);
        m_reset(m_meridianGroup_mid, r_mid);
        m_reset(m_meridianGroup_low, r_low);
    }
    /// <summary>
    /// Lays out only the ring this ID belongs to, using the same thresholds as m_addIconView.
    /// </summary>
    private void m_reset(int id)
    {
        if(id > 33)
        {
            m_reset(m_meridianGroup_mid9, r_mid9);
        }
        else if (id > 20)
        {
            m_reset(m_meridianGroup_mid, r_mid);
        }
        else
        {
            m_reset(m_meridianGroup_low, r_low);
        }
    }

    private Transform m_addIconView(MeridianInfo meridian)
    {
        Transform icon = Instantiate(m_iconTmp);
    
        icon.localScale = Vector3.one;
        if (meridian.ID > 33)
        {
            icon.parent = m_meridianGroup_mid9;
        }
        else if (meridian.ID > 20)
        {
            icon.parent = m_meridianGroup_mid;
            icon.localScale = Vector3.one * 1.5f;
        }
        else
        {
            icon.parent = m_meridianGroup_low;
        }
        icon.gameObject.SetActive(true);
        // The name is the key m_getMeridianView looks up later.
        icon.name = meridian.ID.ToString();

        SpriteRenderer sr = icon.GetChild<SpriteRenderer>("Icon");
        // Without an Icon renderer or a loaded sprite, the icon is returned with no "ani" child;
        // MeridainDoEffect adds one on its first call.
        if (sr == null)
            return icon;

        Sprite sp = ResourceMgr.Load<Sprite>(meridian.Icon);
        if (sp == null)
            return icon;
        sr.sprite = sp;
        if (meridian.IsHurt)
        {
            sr.color = Color.red;
        }

        XYZAnimation ani = null;
        ani = XYZAnimationManager.Get("Package/Prefabs/FrameAni_1600");

        if (ani != null)
        {
            ani.AutoPlay = false;
            ani.AfterEnd = AnimationEndState.Hide;
            ani.UseNativeSize = false;
            ani.Loop = AnimationLoopType.No;
            ani.Scale = new Vector3(1, 7, 1);
            ani.transform.SetParent(icon);
            ani.transform.localPosition = new Vector3(0, -1.5f, 0);
            ani.name = "ani";
        }

        return icon;
    }

    private void m_reset(Transform group, float r)
    {
        if (m_meridians.Count == 0)
            return;
        // Spaces children evenly on a circle in the XZ plane, each turned by -angle around Y.
        // Example: 4 children with r = 16 give rate 90. Child 1 sits at x = 16, z = 0 with yaw
        // -90. Child 2 sits at x = 0, z = 16 with yaw -180.
        float rate = 360f / group.childCount;
        for (int i = 0; i < group.childCount; i++)
        {
            Transform t = group.GetChild(i);
            float rad = rate * i * Mathf.Deg2Rad;
            float x = r * Mathf.Sin(rad);
            float y = r * Mathf.Cos(rad);
            t.localPosition = new Vector3(x, 0, -y);
            t.localEulerAngles = new Vector3(0, -rate * i, 0);
        }
    }

    private int m_meridianID(string id)
    {
        int ret = 0;
        // TryParse leaves 0 on failure, so a non-numeric string yields 0.
        Int32.TryParse(id, out ret);
        return ret;
    }

    protected override void OnUpdate(float deltaTime)
    {
        if (m_meridianGroup_low == null)
            return;

        float a = 0;
        float maxTime = 15;
        // Spin speed is 15 / r degrees per second, with r = 0.3 + 0.7 × RunRate². Example: RunRate
        // 0 gives r = 0.3 and 50 degrees per second; RunRate 1 gives r = 1 and 15 degrees per
        // second.
        float r = 0.3f + MeridianCore.Instance.RunRate * MeridianCore.Instance.RunRate * 0.7f;
        if (r == 0) r = 0.3f;
        maxTime = maxTime / r;
        a = maxTime * deltaTime;

        m_meridianGroup_low.Rotate(new UnityEngine.Vector3(0, a, 0));
        foreach (Transform t in m_meridianGroup_low)
        {
            // World yaw is folded into 0..180 and mapped to a scale from 1 down to 0.5, so icons
            // shrink as they turn away. Example: yaw 270 folds to 90, which gives 0.5 and a scale
            // of 0.75. The Z scale stays 1.
            UnityEngine.Vector3 angle = t.eulerAngles;
            float y = angle.y;
            y = Mathf.Abs(y);
            if (y > 180)
            {
                y = 360 - y;
            }
            y = Mathf.Abs(y)/ 180f;
            float scale = 1 - y* 0.5f;
            t.localScale = new UnityEngine.Vector3(scale, scale, 1);

        }

        // The other rings are optional and turn the opposite way to the low ring, with mid9 at a
        // fifth of the speed.
        if (m_meridianGroup_mid != null)
        {
            m_meridianGroup_mid.Rotate(new UnityEngine.Vector3(0, -a, 0));
            for (int i = 0; i < m_meridianGroup_mid.childCount; i++)
            {
                Transform t = m_meridianGroup_mid.GetChild(i);
                UnityEngine.Vector3 angle = t.eulerAngles;
                float y = angle.y;
                y = Mathf.Abs(y);
                if (y > 180)
                {
                    y = 360 - y;
                }
                y = Mathf.Abs(y) / 180f;
                float scale = 1 - y * 0.5f;
                // This per-frame scale replaces the 1.5 scale that m_addIconView gives mid-ring
                // icons.
                t.localScale = new UnityEngine.Vector3(scale, scale, 1);

            }

        }

        if (m_meridianGroup_mid9 != null)
        {
            m_meridianGroup_mid9.Rotate(new UnityEngine.Vector3(0, -a * 0.2f, 0));
            for (int i = 0; i < m_meridianGroup_mid9.childCount; i++)
            {
                Transform t = m_meridianGroup_mid9.GetChild(i);
                UnityEngine.Vector3 angle = t.eulerAngles;
                float y = angle.y;
                y = Mathf.Abs(y);
                if (y > 180)
                {
                    y = 360 - y;
                }
                y = Mathf.Abs(y) / 180f;
                float scale = 1 - y * 0.5f;
                t.localScale = new UnityEngine.Vector3(scale, scale, 1);

            }

        }
    }


    public void AddMeridain(MeridianInfo meridian)
    {
        // The duplicate check compares Info with ==; a match leaves the view unchanged.
        for (int i = 0; i < m_meridians.Count; i++)
        {
            if (m_meridians[i].Info == meridian)
                return;
        }

        m_meridians.Add(new MInfo() { Info = meridian, AniTime = 0f });

        m_addIconView(meridian);
        // Only the ring that received the new icon is laid out again.
        m_reset((int)meridian.ID);
    }

    private Transform m_getMeridianView(long id)
    {
        // Same thresholds as m_addIconView, so the name search looks in the ring where the icon
        // was placed.
        if(id > 33)
        {
            return m_meridianGroup_mid9.Find(id.ToString());
        }
        if(id > 20)
        {
            return m_meridianGroup_mid.Find(id.ToString());
        }
        return m_meridianGroup_low.Find(id.ToString());
    }

    public void MeridainDoEffect(MeridianInfo meridian, System.Action callback)
    {
        Transform iconView = m_getMeridianView(meridian.ID);
        if (iconView == null)
        {
            // With no icon the callback still runs at once, so the caller is never left waiting.
            if (callback != null) callback();
            return;
        }
        XYZAnimation ani = iconView.GetChild<XYZAnimation>("ani");
        // When there is no "ani" child, one is built with the same settings as in m_addIconView.
        // It is not played this time, and the callback runs at once.
        if (ani == null)
        {
            ani = XYZAnimationManager.Get("Package/Prefabs/FrameAni_1600");
            if (ani != null)
            {
                ani.AutoPlay = false;
                ani.AfterEnd = AnimationEndState.Hide;
                ani.UseNativeSize = false;
                ani.Loop = AnimationLoopType.No;
                ani.Scale = new Vector3(1, 7, 1);
                ani.transform.SetParent(iconView);
                ani.transform.localPosition = new Vector3(0, -1.5f, 0);
                ani.name = "ani";
            }
            if (callback != null) callback();
            return;
        }
        
        MainScene s = SceneMgr.Instance.Current as MainScene;
        MainSceneView sv = s.SceneView;

        ani.AutoPlayAudio = true;
        ani.Forward = true;

        // The callback becomes the animation's end callback, so it runs when playback finishes
        // rather than here.
        ani.OnEndCallback = callback;
        ani.Play();
    }

    /// <summary>
    /// The color is set on the SpriteRenderer of the "Icon" child, the same one that m_addIconView
    /// tints.
    /// </summary>
    public void MeridainHurt(MeridianInfo meridian)
    {
        // Does nothing if the meridian has no icon on its ring.
        Transform iconView = m_getMeridianView (meridian.ID);
        if (iconView == null)
            return;
        SpriteRenderer sr = iconView.GetChild<SpriteRenderer>("Icon");
        if (sr == null)
            return;

        sr.color = Color.red;
    }
    public void MeridainRecover(MeridianInfo meridian)
    {
        Transform iconView = m_getMeridianView(meridian.ID);
        if (iconView == null)
            return;
        SpriteRenderer sr = iconView.GetChild<SpriteRenderer>("Icon");
        if (sr == null)
            return;

        // White clears the red tint set by MeridainHurt, or set at creation for a hurt meridian.
        sr.color = Color.white;
    }

    public void ClearAll()
    {
        // Removes only ring children; the detached template stays for later adds. Clearing
        // m_meridians lets AddMeridain add the same meridians again.
        if(m_meridianGroup_mid9 != null)
            UnityEx.RemoveChilds(m_meridianGroup_mid9);
        if (m_meridianGroup_mid != null)
            UnityEx.RemoveChilds(m_meridianGroup_mid);
        if (m_meridianGroup_low != null)
            UnityEx.RemoveChilds(m_meridianGroup_low);

        if(m_meridians!=null)
            m_meridians.Clear();
    }

    public void Show(bool bshow)
    {
        // Only hides the rings; OnUpdate still rotates and rescales them.
        if (m_meridianRoot != null)
            m_meridianRoot.gameObject.SetActive(bshow);
    }
}
