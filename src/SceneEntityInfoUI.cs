/*
 * Drives the small info overlay above one scene entity: it spawns the entity's model view and a
 * shared UI prefab, and exposes write-only properties that show or hide each label. The
 * constructor caches renderers and text meshes from named children of the prefab. It then blanks
 * every label, so the overlay starts hidden until callers set a type name, a level, a production
 * text or a state. Each setter returns quietly when its child was not found, so a prefab lacking a
 * part simply never shows it.
 */
using UnityEngine;

public class SceneEntityInfoUI
{
    /// <summary>
    /// The numeric values are explicit; SetState treats Non, and any value it does not list, as "no
    /// icon".
    /// </summary>
    public enum ShowState
    {
        NewTask = 0,        //有新任务提示
        FinishTask = 1,     //有可完成的任务提示
        Destroy = 2,        //被破坏状态
        Invasion = 3,       //被入侵状态
        Non = 4,            //无提示状态
    }

    /// <summary>
    /// Static and lazily loaded, so every instance shares one loaded prefab; if loading fails, the
    /// next construction tries again.
    /// </summary>
    static GameObject prefab = null;

    SceneEntity m_entity;

    public Transform UIRoot { get; private set; }
    public SceneEntityModeView Mode { get; private set; }

    bool m_init = false;

    Transform m_typeNameRoot = null;
    SpriteRenderer m_typeNameBG = null;
    TextMesh m_typeNameText = null;
    public Color TypeNameBGColor {
        set {
            if( m_typeNameBG == null ) {
                return;
            }
            m_typeNameBG.color = value;
        }
    }
    public Color TypeNameColor {
        set {
            if (m_typeNameText == null) {
                return;
            }
            m_typeNameText.color = value;
        }
    }

    Transform m_levelRoot = null;
    SpriteRenderer m_levelBG = null;
    TextMesh m_levelText = null;

    TextMesh m_mineProductingText = null;
    // 任务
    SpriteRenderer m_state = null;              // 对象状态()

    /// <summary>
    /// The four sprite renderers under StateIcon serve as sprite sources for SetState; their
    /// sprites are copied onto m_state.
    /// </summary>
    SpriteRenderer m_taskTipsNew = null;        //！
    SpriteRenderer m_taskTipsFinish = null;     //？
    SpriteRenderer m_stateDestroy = null;
    SpriteRenderer m_stateInvasion = null;
    /// <summary>
    /// m_typeNameText is only assigned when m_typeNameRoot was found, so the root is non-null once
    /// the text check passes. Null or empty hides the whole TypeName group, background included.
    /// </summary>
    public string TypeName {
        set {
            if(m_typeNameText == null ) {
                return;
            }
            if( string.IsNullOrEmpty(value)) {
                m_typeNameRoot.gameObject.SetActive(false);
            } else {
                m_typeNameRoot.gameObject.SetActive(true);
                m_typeNameText.text = value;
            }
        }
    }

	public long Level
	{
		set{
            if( m_levelText == null ) {
                return;
            }
			// Zero or negative hides the level group, which is how the constructor's Level = 0
			// starts it hidden; for example 3 shows "3" plus the level suffix.
			if (value <= 0) {
                m_levelRoot.gameObject.SetActive (false);
			} else {
                m_levelRoot.gameObject.SetActive (true);
				m_levelText.text = string.Format ("{0}級", value);
			}
		}
	}
    public string Producting {
        set {
            if( m_mineProductingText == null ) {
                return;
            }
            // An empty string hides only the text object, not its "MineProducting" parent.
            if (string.IsNullOrEmpty(value)) {
                m_mineProductingText.gameObject.SetActive(false);
            } else {
                m_mineProductingText.gameObject.SetActive(true);
                m_mineProductingText.text = value;
            }
        }
    }
    public Color ProductingTextColor
    {
        set{
            if( m_mineProductingText == null ) {
                return;
            }
            m_mineProductingText.color = value;
        }
    }
    /// <summary>
    /// Picks the sprite from the matching template renderer. Non, or a template missing from the
    /// prefab, leaves the sprite null, and StateIcon then hides the icon.
    /// </summary>
    public void SetState(ShowState state)
    {
        Sprite button = null;
        if (state == ShowState.Destroy) {
            if (m_stateDestroy != null) {
                button = m_stateDestroy.sprite;
            }
        } else if(state == ShowState.Invasion) {
            if (m_stateInvasion != null) {
                button = m_stateInvasion.sprite;
            }
        } else if( state == ShowState.NewTask) {
            if (m_taskTipsNew != null) {
                button = m_taskTipsNew.sprite;
            }
        } else if (state == ShowState.FinishTask) {
            if (m_taskTipsFinish != null) {
                button = m_taskTipsFinish.sprite;
            }
        }
        StateIcon = button;
    }
    public Sprite StateIcon {
        set {
            if (m_state == null) {
                return;
            }
            // A null sprite hides the state icon; otherwise the icon is shown and swapped to the
            // new sprite.
            if (value == null) {
                m_state.gameObject.SetActive(false);
            } else {
                m_state.gameObject.SetActive(true);
                m_state.sprite = value;
            }
        }
    }
    /// <summary>
    /// Scale reference: UIRoot is scaled by TileWidthUnit divided by this value, so a tile width of
    /// 2.5 units gives a scale of 0.5.
    /// </summary>
    float m_designUnitSize = 5.0f;
	public SceneEntityInfoUI (Transform transform, XueYuWorldView scene,SceneEntity e)
    {
        // Returning here leaves every field null, so all the setters become no-ops for this
        // instance.
        if (transform == null || e == null) {
            return;
        }
        m_entity = e;

        var mode = e.Mode;
        if (mode != null) {
            // The model is instantiated under the entity's transform and then limited to one
            // square tile in pixels.
            mode = mode.Instantiate(transform);
            if (mode == null) {
                Debug.LogError(e.Name + "mode is null");
            } else {
                mode.SetMaxSizePx(new Vector2(scene.TileWidthPx, scene.TileWidthPx));
                var gameObject = mode.ModePrefab;
                gameObject.name = "View";
            }
            Mode = mode;
        }
                    
        if( prefab == null ) {
            prefab = ResourceMgr.LoadPackage<GameObject>("Prefabs/SceneEntityView/SceneEntityInfoUI");
        }
        if (prefab == null) {
            return;
        }
        var go = GameObject.Instantiate(prefab) as GameObject;
        if (go == null) {
            return;
        }
        UIRoot = go.transform;
        UIRoot.SetParent(transform);

        UIRoot.localPosition = Vector3.zero;
        UIRoot.localScale = Vector3.one * (scene.TileWidthUnit / m_designUnitSize);
        UIRoot.name = "UI";

        // Children are looked up by path under the prefab; any name not found stays null and
        // disables its setters.
        m_typeNameRoot = UIRoot.GetChild<Transform>("TypeName");
        m_levelRoot = UIRoot.GetChild<Transform>("Level");
        m_state = UIRoot.GetChild<SpriteRenderer>("StateIcon");

        if( m_typeNameRoot != null ) {
            m_typeNameBG = m_typeNameRoot.GetChild<SpriteRenderer>("BG");
            m_typeNameText = m_typeNameRoot.GetChild<TextMesh>("Text");
        }

        if( m_levelRoot != null ) {
            m_levelBG = m_levelRoot.GetChild<SpriteRenderer>("BG");
            m_levelText = m_levelRoot.GetChild<TextMesh>("Text");
        }

        m_mineProductingText = UIRoot.GetChild<TextMesh>("MineProducting/Text");

        if( m_state != null ) {
            var roto = m_state.transform;
            m_taskTipsNew = roto.GetChild<SpriteRenderer>("TaskNew");
            m_taskTipsFinish = roto.GetChild<SpriteRenderer>("TaskFinish");
            m_stateDestroy = roto.GetChild<SpriteRenderer>("Destroy");
            m_stateInvasion = roto.GetChild<SpriteRenderer>("Invasion");
        }
        
        // Resetting through the setters hides every group and the icon at once.
        TypeName = string.Empty;
        Level = 0;
        Producting = string.Empty;
        StateIcon = null;
        m_init = true;
    }
}
