/// <summary>
/// How a think agent picks among its cells.
/// </summary>
public enum ThinkType
{
    Scelect,
    Random,
    Sequence,
    Parallel,
}
