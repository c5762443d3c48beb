using UnityEngine;

/// <summary>
/// One entry of an XScrollView as its users see it: the data it was added with, its place in the
/// list and, while it is shown, the UI made from its template (null otherwise).
/// </summary>
public class XScrollItem
{
    public object Data { get; protected set; }
    public int Index { get; protected set; }
    public RectTransform UI { get; protected set; }
    public RectTransform TempUI { get; protected set; }
    public bool Visbale { get; protected set; }
}
