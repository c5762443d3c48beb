/*
 * Sets a GridLayoutGroup's RectTransform size to fit its children exactly. The constraint count
 * fixes one side, and the child count divided by it, rounded up, gives the other. Grids with a
 * flexible constraint are left unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResizeLayout
{
    public static void Resize(GridLayoutGroup grid)
    {
        if(grid == null)
        {
            return;
        }

        int row = 1;
        int col = 1;
        int count = grid.transform.childCount;
        if(grid.constraint == GridLayoutGroup.Constraint.FixedColumnCount)
        {
            col = grid.constraintCount;
            row = (int)Mathf.Ceil((float)count / col);
        }
        else if(grid.constraint == GridLayoutGroup.Constraint.FixedRowCount)
        {
            row = grid.constraintCount;
            col = (int)Mathf.Ceil((float)count / row);
        }
        else
        {
            return;
        }

        Vector2 cellsize = grid.cellSize;
        RectOffset padding = grid.padding;
        Vector2 spacing = grid.spacing;
        RectTransform rt = grid.GetComponent<Transform>() as RectTransform;

        Vector2 sizedata = Vector2.zero;
        // Seven children with three fixed columns give ceil(7/3) = 3 rows; the width is then 3
        // cells plus 2 gaps plus left and right padding.
        sizedata.x = col * cellsize.x + (col - 1) * spacing.x + padding.left + padding.right;
        sizedata.y = row * cellsize.y + (row - 1) * spacing.y + padding.top + padding.bottom;
        rt.sizeDelta = sizedata;
    }
}
