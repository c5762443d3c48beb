/// <summary>
/// What an XYZAnimation does after its last frame: end (No) or start over (Loop).
/// </summary>
public enum AnimationLoopType
{
    No,
    Loop,
}
