using UnityEngine;

/// <summary>
/// The border rect of one named frame, from a border plist.
/// </summary>
public class PictureBorder
{
    public string name;
    public Rect border;
}
