/// <summary>
/// Which side of an XScrollView grid is fixed by ConstraintCount: the number of columns (the list
/// grows downwards) or the number of rows (it grows to the right).
/// </summary>
public enum XScrollViewConstraintType
{
    ColCount,
    RowCount,
}
