/*
 * Controls a layered background made of a base image, a fill image under a mask, and two border
 * images, each found by child path. Each public method first runs initialization on demand. It
 * then returns early if its target child was not found, and otherwise changes that child's
 * visibility or one property of its Image. The fill starts at zero, so nothing of it shows until a
 * fill amount is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class UINormalBG : ToBehaviour
{
    private Transform m_bg;
    private Transform m_fillBg;
	private Transform m_border1;
    private Transform m_border2;

    void Start ()
    {
        Init();
    }
	
    protected override bool OnInit ()
    {
        m_bg = transform.Find("bg");
		m_fillBg = transform.Find("mask/fillBg");
        m_border1 = transform.Find("border1");
        m_border2 = transform.Find("border2");
		
		// Zero fill hides the fill image's content until setFillAmount is called.
		if(m_fillBg != null)
		{
			Image img = m_fillBg.gameObject.GetComponent<Image>();
			if(img != null)
			{
				img.fillAmount = 0;
			}
		}

        return true;
    }
	
	/// <summary>
	/// Lets the public methods be called before Start by initializing on demand; when not yet
	/// initialized, it returns Init's result.
	/// </summary>
	bool checkInit()
	{
		if(Inited)
			return true;
		
		return Init();
	}
	
    public void showBg(bool show)
    {
        if ((checkInit() && m_bg == null))
            return;

        m_bg.gameObject.SetActive(show);
    }

	public void showFillBg(bool show)
	{
		if ((checkInit() && m_fillBg == null))
            return;
		
		m_fillBg.gameObject.SetActive(show);
	}
	
	public void showBorder1(bool show)
    {
        if ((checkInit() && m_border1 == null))
            return;

        m_border1.gameObject.SetActive(show);
    }
    public void showBorder2(bool show)
    {
        if ((checkInit() && m_border2 == null))
            return;

        m_border2.gameObject.SetActive(show);
    }
	
	public void setFillType(Image.FillMethod fillMethod)
	{
		if ((checkInit() && m_fillBg == null))
            return;
		
		// The Image is looked up on every call rather than cached; the fill child is used as if it
		// always carries one.
		Image img = m_fillBg.gameObject.GetComponent<Image>();		
		img.fillMethod = fillMethod;
	}
	
	public void setFillOrigin(int fillOrigin)
	{
		if ((checkInit() && m_fillBg == null))
            return;
		
		Image img = m_fillBg.gameObject.GetComponent<Image>();		
		img.fillOrigin = fillOrigin;
	}
	
	public void setFillAmount(float fillAmount)
	{
		if ((checkInit() && m_fillBg == null))
			return;
		
		Image img = m_fillBg.gameObject.GetComponent<Image>();		
		// Clamped to 0..1, so 1.5 gives a full fill and -0.2 gives none.
		img.fillAmount = Mathf.Clamp01(fillAmount);
	}
	
	public void setFillPreserveAspect(bool preserveAspect)
	{
		if ((checkInit() && m_fillBg == null))
            return;
		
		Image img = m_fillBg.gameObject.GetComponent<Image>();		
		img.preserveAspect = preserveAspect;
	}
	
	public void setFillColor(Color color)
	{
		if ((checkInit() && m_fillBg == null))
            return;
		
		Image img = m_fillBg.gameObject.GetComponent<Image>();		
		img.color = color;
	}
	
	public void setBgColor(Color color)
	{
		if ((checkInit() && m_bg == null))
            return;
		
		// Tints the base image; the two border setters below work the same way on their own
		// children.
		Image img = m_bg.gameObject.GetComponent<Image>();		
		img.color = color;
	}

    public void setBorder1Color(Color color)
    {
		if ((checkInit() && m_border1 == null))
            return;

        Image img = m_border1.gameObject.GetComponent<Image>();
        img.color = color;
    }
    public void setBorder2Color(Color color)
    {
        if ((checkInit() && m_border2 == null))
            return;

        Image img = m_border2.gameObject.GetComponent<Image>();
        img.color = color;
    }
}
