using UnityEngine.UI;

/// <summary>
/// A Text that remembers the text it was made with (DefStr), so a window can put it back after
/// showing something else.
/// </summary>
public class UIText : Text
{
    string m_defStr;

    public string DefStr
    {
        get
        {
            if (m_defStr == null)
            {
                m_defStr = text;
            }
            return m_defStr;
        }
    }
}
