/*
 * Player info panel that shows the player's model icon and opens the body window on head click.
 */
using UnityEngine;

public class UIPlayerInfo : UIInfo
{
    protected override bool OnOpen(params object[] param)
    {
        HeadIcon = ResourceMgr.Load<Sprite>(Player.Current.Mode.icon);        
        return true;
    }

    protected override void OnClickHead()
    {
        Close();
        WindowsRoot.Open<UIPlayerBody>();
    }
}
