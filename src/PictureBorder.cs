using UnityEngine;

/// <summary>
/// A named border rect from the "borders" dictionary of a plist (PictureListPerser.PerserBorder).
/// </summary>
public class PictureBorder
{
    public string name;
    public Rect border;
}
