/*
 * Guide agent that points a shared tap animation at a scene entity, found by instance id or by
 * config id, and then hands over to a helper agent that points at the head of the entity info
 * window. It wakes when UIScene is on top. It goes to sleep when the player visits a matching
 * entity or when the info window opens for one. If the entity has no scene object but a known
 * position, OnFindTarget places a temporary marker above the fog and marks it unshootable. On
 * success OnNext starts the helper, whose Welldone stops the tap, removes the marker and finishes
 * this agent; on failure control passes directly to Next.
 */
using System;
using UnityEngine;

public class SceneEnityGuideAgent : GuideAgent
{
    /// <summary>
    /// Shared by every instance and created on the first OnAction, so its name comes from the first
    /// agent that acts.
    /// </summary>
    static private XYZAnimation tap = null;
    private long enityID = 0;
    private bool bByConfigID = false;
    private bool bIncludeOwner = false;
    private XueYuWorldView scn = null;
    private SceneEntity se = null;
    private bool entityHide = false;
    private GuideAgent ga_tapBuildingUI = null;

    /// <summary>
    /// The three constructors differ only in the flags they pass. The agent name embeds the id.
    /// </summary>
    public SceneEnityGuideAgent(long idInScene) : base("SceneEnityGuideAgent_" + idInScene)
    {
        m_init(idInScene, false, false);
    }

    public SceneEnityGuideAgent(long idInScene, bool byconfigID) : base("SceneEnityGuideAgent_" + idInScene)
    {
        m_init(idInScene, byconfigID, false);
    }

    public SceneEnityGuideAgent(long idInScene, bool byconfigID, bool includeOwner) : base("SceneEnityGuideAgent_" + idInScene)
    {
        m_init(idInScene, byconfigID, includeOwner);
    }

    /// <summary>
    /// Scene mode: no camera, fixed scale 10, and z one unit under the fog height. It uses scn,
    /// which OnFindTarget sets.
    /// </summary>
    private void m_showTapInScene()
    {
        if (tap != null && Target != null)
        {
            tap.Camera = null;
            tap.UseNativeSize = false;
            tap.Scale = new Vector3(10, 10, 1);
            Vector3 pos = Vector3.zero;
            pos.z = scn.OverFogHeight - 1.0f;
            tap.Play(Target.transform, pos);
            tap.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// UI mode: stops any current play, then uses the UI camera, native size and scale 5, and
    /// lowers z by one before playing under the given transform.
    /// </summary>
    private void m_showTapInUI(Transform ui, Vector3 pos)
    {
        if (tap != null)
        {
            tap.Stop();
            tap.UseNativeSize = true;
            tap.Camera = WindowsRoot.UICamera;
            tap.Scale = new Vector3(5, 5, 1);
            pos.z = pos.z - 1.0f;
            tap.Play(ui, pos);
        }
    }

    /// <summary>
    /// Matches the entity itself by instance id or config id, depending on bByConfigID. Failing
    /// that, a construction entity matches through its owner's id of the same kind. Example: with
    /// config ids and 102, both an entity of config 102 and a construction owned by one match.
    /// Owner matching here ignores bIncludeOwner, which only reaches the scene lookup.
    /// </summary>
    private bool m_checkTarget(SceneEntity se)
    {
        if (se == null)
        {
            return false;
        }

        if (!bByConfigID)
        {
            if (se.ID == enityID)
            {
                return true;
            }
        }
        else
        {
            if (se.entity.ConfigId == enityID)
            {
                return true;
            }
        }

        var config = se.entity;

        if (config is ConstructionEntity)
        {
            ConstructionEntity cs_sceneEntity = (ConstructionEntity)(config as ConstructionEntity);
            if (cs_sceneEntity.Owner == null)
            {
                return false;
            }

            if (!bByConfigID)
            {
                if (cs_sceneEntity.Owner.ID == enityID)
                {
                    return true;
                }
            }
            else
            {
                if (cs_sceneEntity.Owner.ConfigId == enityID)
                {
                    return true;
                }
            }
        }

        return false;
    }

    private void m_init(long id, bool bconfigid, bool includeOwner)
    {
        enityID = id;
        bByConfigID = bconfigid;
        bIncludeOwner = includeOwner;

        // 当前场景为UIScene
        ToAwake("Window_Top", (GameMessage msg) =>
        {
            if (msg == null)
                return WindowsRoot.TopWindow is UIScene;
            return msg.Sender is UIScene;
        });

        // 点击实体 并得到目标实体
        ToSleep("Scene_VisitEntity", (GameMessage msg) =>
        {
            if (msg == null || msg.Param == null)
                return false;

            SceneEntity se = msg.Param[0] as SceneEntity;
            bool ret = m_checkTarget(se);
            IsSuccess = ret;
            return ret;
        });

        // 实体详细信息打开 说明成功了
        ToSleep("Window_Open", (GameMessage msg) =>
        {
            UIEntityInfo info = null;
            if (msg == null)
            {
                if (WindowsRoot.TopWindow is UIEntityInfo)
                    info = WindowsRoot.TopWindow as UIEntityInfo;
                else
                    return false;
            }
            else
            {
                if (msg.Sender is UIEntityInfo)
                    info = msg.Sender as UIEntityInfo;
                else
                    return false;
            }

            if (info == null)
                return false;

            SceneEntity se = info.Target;
            return m_checkTarget(se);
        });

        // tap打开辅助指引
        ga_tapBuildingUI = new GuideAgent("ga_tapBuildingUI");

        // UI打开后 开始搜寻 可以保证实体一定存在
        ga_tapBuildingUI.ToAwake("Window_Open", (GameMessage msg) =>
        {
            if (msg == null)
                return WindowsRoot.IsOpen<UIEntityInfo>();
            return msg.Sender is UIEntityInfo;
        });

        // UI关闭 此时由于UIScene还在 如果实体还在 则可继续找
        ga_tapBuildingUI.ToSleep("Window_Close", (GameMessage msg) =>
        {
            if (msg != null)
            {
                var info = msg.Sender as UIEntityInfo;
                if (info != null && WindowsRoot.TopWindow is UIScene)
                {
                    if (ga_tapBuildingUI != null)
                        ga_tapBuildingUI.IsSuccess = false;
                    return true;
                }
            }
            return false;
        });

        // 搜索
        ga_tapBuildingUI.FindTarget = (msg) =>
        {
            UIEntityInfo info = WindowsRoot.GetOpened<UIEntityInfo>();
            if (info == null)
                return null;
            RectTransform rect = info.Head;
            return rect != null ? rect.gameObject : null;
        };

        ga_tapBuildingUI.Action = () =>
        {
            // 显示
            m_showTapInUI(ga_tapBuildingUI.Target.transform, Vector3.zero);
            ga_tapBuildingUI.IsSuccess = true;
        };

        // On success or a shot, the tap is stopped and set to be destroyed at end, and any marker
        // is destroyed at once. The helper's Next is then chained to this agent's Next, and
        // base.OnWellDone runs here because the override below skips it on success. On failure the
        // helper's Next is this agent, which searches again.
        ga_tapBuildingUI.Welldone = () =>
        {
            if (ga_tapBuildingUI.IsSuccess || ga_tapBuildingUI.isShooted)
            {
                tap.AfterEnd = AnimationEndState.Destroy;
                tap.Stop();
                if (entityHide)
                {
                    // 删除显示实体 用Immediate确保当前帧就生效 这样才可以继续后续操作
                    GameObject.DestroyImmediate(Target);
                    Target = null;
                }
                ga_tapBuildingUI.Next = Next;
                base.OnWellDone();
            }
            else
            {
                // 不成功的话 继续寻找
                ga_tapBuildingUI.Next = this;
            }
        };
    }

    /// <summary>
    /// Leaves Target unchanged when there is no world, or when the entity has neither an object nor
    /// a position.
    /// </summary>
    protected override void OnFindTarget()
    {
        XueYuScene s = SceneMgr.Instance.GetScene<XueYuScene>();
        if (s == null)
            return;
        scn = s.CurWorld;
        if (scn == null)
            return;

        // 查找
        long id = enityID;
        se = scn.GetSceneEntity(id, bByConfigID, bIncludeOwner);
        if (se == null)
        {
            // 是实体 有公式显示
            Vector3 entityPos;
            if (scn.TryGetEntityPos(id, out entityPos, bByConfigID))
            {
                GameObject tmpTarget = new GameObject(Name);
                // Lifted by the fog height so the marker sits above the fog.
                entityPos.z = entityPos.z + scn.OverFogHeight;
                tmpTarget.transform.localPosition = entityPos;
                Target = tmpTarget;
                entityHide = true;
                // The marker cannot be shot, and it is later destroyed.
                CanShoot = false;
            }
        }
        else
        {
            Target = se.gameObject;
            entityHide = false;
            CanShoot = true;
        }
    }

    /// <summary>
    /// Creates the shared tap once, hidden after it ends, then shows it on the target and points
    /// the world camera at it.
    /// </summary>
    protected override void OnAction()
    {
        if (tap == null)
        {
            tap = XYZAnimationManager.Get("Package/Prefabs/TapCircle");
            tap.AfterEnd = AnimationEndState.Hide;
            tap.SetColor(Color.green);
            tap.name = Name;
        }
        m_showTapInScene();
        if (Target != null && scn != null)
        {
            scn.LookAt(Target.transform.position);
        }
        base.OnAction();
    }

    /// <summary>
    /// On success, base completion is left to the helper's Welldone. The tap is stopped in every
    /// case.
    /// </summary>
    protected override void OnWellDone()
    {
        if (!IsSuccess)
        {
            // 成功则不执行成功 因为与下一个有过度
            base.OnWellDone();
        }
        // tap停留
        if (tap != null)
        {
            tap.Stop();
        }
    }

    /// <summary>
    /// Success hands over to the UI helper; failure goes directly to Next. A failed attempt also
    /// destroys its temporary marker here.
    /// </summary>
    protected override void OnNext()
    {
        GuideAgent n = IsSuccess ? ga_tapBuildingUI : Next;
        if (n != null)
            n.Standby();

        if (!IsSuccess && entityHide)
        {
            GameObject.DestroyImmediate(Target);
            tap.Stop();
        }
    }

    /// <summary>
    /// Retires the helper as well, so it stops reacting to messages.
    /// </summary>
    public override void Retired()
    {
        ga_tapBuildingUI.Retired();
        if (tap != null)
        {
            tap.Stop();
        }
        base.Retired();
    }
}
