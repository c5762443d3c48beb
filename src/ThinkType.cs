/// <summary>
/// How a think-tree node runs its children.
/// </summary>
public enum ThinkType
{
    Sequence = 0,
    Scelect,
    Parallel,
    Random,
}
