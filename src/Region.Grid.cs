using UnityEngine;

/// <summary>
/// The part of Region that finds the cell under a point (the other part draws and paints it).
/// </summary>
public partial class Region
{
    /// <summary>
    /// The cell (x, y) under a world point; false when the point is off the plane. The plane is
    /// centred on the transform in its XY plane, cells gridWidth wide.
    /// </summary>
    public bool Pos2Grid(Vector3 pos, out Vector3 grid)
    {
        Vector3 p = transform.InverseTransformPoint(pos);
        grid = new Vector3(Mathf.FloorToInt((p.x + width / 2.0f) / gridWidth), Mathf.FloorToInt((p.y + length / 2.0f) / gridWidth), 0);
        return grid.x >= 0 && grid.y >= 0 && grid.x < widthSegments && grid.y < lengthSegments;
    }
}
