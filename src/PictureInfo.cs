using UnityEngine;

/// <summary>
/// One frame of a plist atlas, and the sprite cut from it.
/// </summary>
public class PictureInfo
{
    public string name;
    public Vector2 postion;
    public Vector2 size;
    public Vector2 center_offset;
    public bool rotated;
    public Vector2 source_offset;
    public Vector2 source_size;
    public Sprite picture;
}
