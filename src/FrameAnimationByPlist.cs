using UnityEngine;

/// <summary>
/// An XYZAnimation whose frames are cut from one texture by a plist (PictureListPerser), in the
/// order the perser sorts them.
/// </summary>
public class FrameAnimationByPlist : XYZAnimation
{
    public Texture2D Picture;
    public TextAsset Plist;

    void Awake()
    {
        PictureListPerser perser = new PictureListPerser(Picture, Plist);
        if (perser.Inited)
        {
            Frames = perser.Sprites.ToArray();
        }
    }
}
