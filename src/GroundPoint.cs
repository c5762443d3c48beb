/*
 * Holds one ground tile as whole column and row numbers, compared by value through equal, with
 * float and Vector3 inputs cut to ints.
 */
using UnityEngine;

/// <summary>
/// A tile of the ground grid (column x, row y).
/// </summary>
public class GroundPoint
{
    public int x;
    public int y;

    public GroundPoint(int x, int y)
    {
        this.x = x;
        this.y = y;
    }

    /// <summary>
    /// The casts truncate toward zero, so an x of -0.5 gives column 0, while Ground.Pos2Grid floors
    /// it to -1.
    /// </summary>
    public GroundPoint(float x, float y) : this((int)x, (int)y)
    {
    }

    public GroundPoint(Vector3 p) : this((int)p.x, (int)p.y)
    {
    }

    public bool equal(GroundPoint p)
    {
        return p != null && p.x == x && p.y == y;
    }

    public bool equal(Vector3 p)
    {
        return (int)p.x == x && (int)p.y == y;
    }

    public override string ToString()
    {
        return string.Format("({0},{1})", x, y);
    }
}
