/// <summary>
/// What becomes of an XYZAnimation's object when the animation ends: it stays on the last frame
/// (Stop), is hidden (Hide) or is destroyed (Destroy).
/// </summary>
public enum AnimationEndState
{
    Stop,
    Hide,
    Destroy,
}
