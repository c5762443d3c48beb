/*
 * Wraps a character model GameObject whose direct child named "Mode" carries the SpriteRenderer,
 * reading its sprite and local offset and tagging the object with a ModeViewBehaviour that points
 * back at the view. A view built from a prefab only describes it. AddToScene instantiates a copy
 * under a parent and returns a new view with IsInstance set, and only such instances may be
 * rescaled by SetMaxSizePx or UseNativeSize. AddToUI shows the same sprite as a UI Image.
 * Subclasses hook in through OnInit and by overriding AddToScene to return their own type.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using Object = UnityEngine.Object;

public class IModeView
{
    private GameObject m_modePrefab;
    /// <summary>
    /// Set only once the "Mode" child has been found and OnInit has returned true; the ModePrefab
    /// setter clears it to force a fresh read.
    /// </summary>
    private bool m_bInited;

    private Sprite m_sprite;
    private SpriteRenderer m_spriteRenderer;
    private Transform m_modeRoot;
    protected Vector2 m_maxSizePx = Vector2.zero;
    private Vector2 m_offset = Vector2.zero;
    /// <summary>
    /// Sprite height threshold in pixels used by AddToUI; taller sprites get no vertical offset.
    /// </summary>
    protected float m_baseHight = 650f;
    protected IModeView()
    {
        IsInstance = false;
    }

    protected IModeView(GameObject ins)
    {
        if(ins != null)
        {
            m_modePrefab = ins;
        }
        IsInstance = true;
        m_Init();
    }

    public bool IsInstance { get; private set; }

    public GameObject ModePrefab
    {
        get{return m_modePrefab;}
        protected set
        {
            if(value != null)
            {
                m_modePrefab = value;
                m_bInited = false;
                m_Init();
            }
        }
    }

    private void m_Init()
    {
        if(m_bInited)
            return;

        if(m_modePrefab != null)
        {
            // Everything below depends on a direct child named "Mode"; without it, sprite and
            // renderer stay null and the view never counts as initialised.
            m_modeRoot = ModePrefab.transform.Find("Mode");
            if(m_modeRoot != null)
            {
                m_spriteRenderer = m_modeRoot.GetComponent<SpriteRenderer>();
                if(m_spriteRenderer != null)
                {
                    m_sprite = m_spriteRenderer.sprite;
                }
                m_offset = (Vector2)m_modeRoot.localPosition;
                m_bInited = OnInit();
            }
            ModeViewBehaviour behaviour = m_modePrefab.GetComponent<ModeViewBehaviour>();
            if(behaviour == null)
            {
                behaviour = m_modePrefab.AddComponent<ModeViewBehaviour>();
            }
            // This back-reference is how InstantiatePrefab later finds and removes a model that
            // was already placed under the same parent.
            behaviour.ModeView = this;

            if(m_sprite == null)
                Debug.LogError(string.Format("加载模型出错 {0}",ModePrefab.name));
        }
    }

    public float SetMaxSizePx(Vector2 size)
    {
        if(!IsInstance)
        {
            Debug.LogError("不能对prefab进行改变 SetMaxSizePx");
            return 1f;
        }
        if(m_sprite == null || size == Vector2.zero)
            return 1f;
        m_maxSizePx = size;
        Vector2 sizePx = m_sprite.rect.size;
        
        float ppu = (m_sprite.pixelsPerUnit / MonoSingleton<WindowsRoot>.Instance.UnitToUIScale);
        float xcale = size.x / sizePx.x;
        float ycale = size.y / sizePx.y;

        // Example: size (200, 300) on a 100 by 100 pixel sprite gives factors 2 and 3. The smaller
        // factor, 2, keeps the whole sprite inside the box. With pixelsPerUnit 100 and
        // UnitToUIScale 100, the final scale is 2 × 1 = 2.
        float mincale = xcale > ycale ? ycale : xcale;
        mincale *= ppu;
        m_modeRoot.localScale = Vector3.one * mincale;
        return mincale;
    }

    protected virtual bool OnInit()
    {
        return true;
    }

    public void UseNativeSize()
    {
        if(!IsInstance)
        {
            Debug.LogError("不能对prefab进行改变 UseNativeSize");
            return;
        }
        if(m_sprite == null)
            return;
        // Applies only the pixels-per-unit factor, which matches SetMaxSizePx with a fit factor of
        // 1.
        float ppu = (m_sprite.pixelsPerUnit / MonoSingleton<WindowsRoot>.Instance.UnitToUIScale);
        m_modeRoot.localScale = Vector3.one * ppu;
    }

    public Sprite sprite
    {
        get
        {
            return m_sprite;
        }
    }

    public Vector2 offset
    {
        get
        {
            return m_offset;
        }
    }

    public SpriteRenderer SpriteRenderer
    {
        get
        {
            return m_spriteRenderer;
        }
    }

    public Transform ModeRoot
    {
        get
        {
            return m_modeRoot;
        }
    }

    protected string mode
    {
        set
        {
            m_modePrefab = ResourceMgr.Load<GameObject>(value);
            m_Init();
        }
    }

    public Image AddToUI(RectTransform parent)
    {
        if(parent == null)
            return null;
        // Reuses an existing "_RoleImage" child, so repeated calls update one Image; a new one is
        // anchored and pivoted at bottom centre.
        var img = parent.GetChild<Image>("_RoleImage");
        if(img == null)
        {
            GameObject imgObj = new GameObject("_RoleImage");
            imgObj.transform.SetParent(parent);
            img = imgObj.AddComponent<Image>();
            var rectTransform = img.rectTransform;
            rectTransform.anchorMax = new Vector2(0.5f,0f);
            rectTransform.anchorMin = new Vector2(0.5f,0f);
            rectTransform.pivot = new Vector2(0.5f,0f);
            rectTransform.localScale = Vector2.one;
        }
        img.sprite = sprite;
        if(sprite != null)
        {
            img.SetNativeSize();
            Vector2 imgOffset = MonoSingleton<WindowsRoot>.Instance.WorldToUIVector(offset);
            // Example: a sprite 700 px tall exceeds the default 650, so only the horizontal part
            // of the offset is kept.
            if(m_baseHight < sprite.rect.height)
            {
                imgOffset.y = 0;
            }
            img.rectTransform.anchoredPosition = imgOffset;
        }
        return img;
    }

    protected GameObject InstantiatePrefab(Transform parent)
    {
        if(ModePrefab != null)
        {
            if(parent != null)
            {
                // The first model found under parent through its ModeViewBehaviour is destroyed
                // before the new copy is made.
                var oldModeMono = parent.GetComponentInChildren<ModeViewBehaviour>();
                if(oldModeMono != null)
                {
                    Object.DestroyImmediate(oldModeMono.gameObject);
                }
            }
            GameObject go = Object.Instantiate(ModePrefab,parent);
            // Reset so the copy sits at the parent's origin at unit scale, whatever the prefab's
            // own transform holds.
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = Vector3.zero;
            return go;
        }
        return null;
    }

    public virtual IModeView AddToScene(Transform parent)
    {
        if(ModePrefab != null)
        {   
            GameObject go = InstantiatePrefab(parent);
            if(go == null)
                return null;
            // Returns a plain IModeView; subclasses override this so that ModeViewBase.Instantiate
            // can cast the result to their own type.
            return new IModeView(go);
        }
        return null;
    }
}

public class ModeViewBase<T>:IModeView where T : IModeView
{
    protected ModeViewBase() {}

    protected ModeViewBase(GameObject ins):base(ins) {}

    /// <summary>
    /// Returns null when AddToScene fails or yields a view that is not a T.
    /// </summary>
    public T Instantiate(Transform parent)
    {
        var newModeView = AddToScene(parent);
        return newModeView as T;
    }
}

public class ModeViewBehaviour : MonoBehaviour
{
    public IModeView ModeView;
}
