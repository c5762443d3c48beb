/*
 * Shows a title-and-description popup whose texts come from the open parameters; OnInit caches
 * both Text nodes, and the setters skip any that are missing.
 */
using UnityEngine;
using UnityEngine.UI;


public class UISystemDesc : Window
{
    Text     m_title;
    Text     m_desc;

    public string Title{set{if( m_title != null)m_title.text = value;}}
    public string Desc{set{if( m_desc != null)m_desc.text = value;}}

    
    protected override bool OnInit()
    {
        base.OnInit();

        m_title = this.transform.GetChild<Text>("Title");
        m_desc  = this.transform.GetChild<Text>("Desc");

        return true;
    }

    protected override bool OnOpen(object[] param)
    {
        if( param == null)
            return false;

        // One parameter sets only the description; two set description then title. Any other count
        // leaves both texts unchanged but still opens.
        if( param.Length == 1)
        {
            this.Desc = param[0].ToString();
        }
        else if( param.Length == 2 )
        {
            this.Desc  = param[0].ToString();
            this.Title = param[1].ToString();
        }

        return true;
    }
}
