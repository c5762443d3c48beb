/*
 * Drives a mask material on the sibling SpriteRenderer, in edit mode too. The first Update that
 * finds both the shader and the renderer gives the renderer its own material and records the
 * sprite's UV rect. Every Update after that pushes the public fields to the shader. m_getUVRect
 * turns a sprite's pixel rect into 0..1 texture coordinates, so sprites packed into a larger
 * texture map correctly.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
[RequireComponent(typeof(SpriteRenderer))]
public class ImageMask : MonoBehaviour
{
	public enum FillMode
	{
		Horizontal,
		Vertical,
		Radial,
	}
	Shader m_shader;
	Material m_mat;
	Vector4 MainTexUV;

	public Sprite Mask;
	[Range( 0, 1)]
	public float Amount = 0;
	public bool Against = false;
    public float RadialFillStartAngle = 0;
	public FillMode Mode = FillMode.Vertical;
	SpriteRenderer m_image;
	// Use this for initialization
	public bool m_inited = false;
	void Start ()
	{
		m_inited = false;
	}
	
	Vector4 m_getUVRect(Sprite s)
	{
		if (s == null)
			return Vector4.zero;
		var rect = s.rect;
		var texw = s.texture.width;
		var texh = s.texture.height;
		// A 64x64 sprite at (128, 0) in a 256x256 texture gives (0.5, 0, 0.75, 0.25).
		Vector4 uv = new Vector4(rect.x / texw, rect.y / texh, rect.xMax / texw, rect.yMax / texh);
		return uv;
	}
	// Update is called once per frame
	void Update ()
	{
		if(  !m_inited)
		{
			if (m_shader == null)
			{
				var mat = ResourceMgr.Load<Material>("Materials/ImageMask");
				m_shader = mat.shader;
			}
			if (m_shader == null)
				return;
            if (m_mat == null)
            {
                m_mat = new Material(m_shader);
            }
            if (m_image == null)
			{
                m_image = this.gameObject.GetComponent<SpriteRenderer>();
            }
			if (m_image == null)
				return;
            m_image.material = m_mat;
            MainTexUV = m_getUVRect(m_image.sprite);
			m_inited = true;
        }
		DoMask();
	}

	public void DoMask()
	{
		if (m_mat == null)
			return;
		// With no Mask sprite, the material keeps whatever mask texture and UV it last had.
		if( Mask != null)
		{
			m_mat.SetTexture("_Mask", Mask.texture);
			var uv = m_getUVRect(Mask);
			m_mat.SetVector("_MaskTexUV", uv);
        }
		m_mat.SetFloat("_FillAmount", Amount);
		m_mat.SetFloat("_Against", Against ? 1 : 0);
        m_mat.SetFloat("_RaialFillStartAngle", RadialFillStartAngle);
        m_mat.SetInt("_FillMode", (int)Mode);
		m_mat.SetVector("_MainTexUV", MainTexUV);
        
    }
}
