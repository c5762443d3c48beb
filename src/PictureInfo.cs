using UnityEngine;

/// <summary>
/// One frame of a plist atlas as PictureListPerser reads it: where it lies in the texture, whether
/// it is stored turned, its offsets and, once cut, its sprite.
/// </summary>
public class PictureInfo
{
    public string name;
    public Vector2 postion;
    public Vector2 size;
    public Vector2 center_offset;
    public Vector2 source_offset;
    public Vector2 source_size;
    public bool rotated;
    public Sprite picture;
}
