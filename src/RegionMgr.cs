/*
 * Holds the editor brush settings for painting regions, keeps the child Region components, creates
 * new ones, and answers which surface type lies at a world position by asking the first child
 * region that accepts it.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RegionMgr : MonoBehaviour
{
    private Region[] regions;

    [HideInInspector]
    public int width = 50;
    [HideInInspector]
    public int length = 50;
    [HideInInspector]
    public float gridWidth = 1;
    [HideInInspector]
    public bool Show = true;
    [UnityEngine.SerializeField]
    [HideInInspector]
    public int BrushSize = 5;
    [HideInInspector]
    public RegionType brushFlag = RegionType.Grass;
    // 1 草地
    // 2 石板  经过区域
    // 3 木板  经过区域
    // 4 水区  不可通行
    // 5 沙地  经过区域
    // 6 雪地  经过区域
    // 7 铁皮区  经过区域
    // 8 砾石区  可通行 没有地面阻挡

    public RegionType BrushFlag
    {
        get
        {
            return brushFlag;
        }
        set
        {
            // Clamps to 0 through Max - 1, so any value past the last defined type becomes Gravel.
            brushFlag = (RegionType)Mathf.Clamp((byte)value, 0, (byte)RegionType.Max-1);
        }
    }

    public static Color GetFlogColor(RegionType type)
    {
        return Region.RegionColors[(int)type];
    }

    /// <summary>
    /// Filled once from the children, inactive ones included; only CreateRegion refreshes it.
    /// </summary>
    public Region[] Regions
    {
        get
        {
            if (regions == null)
            {
                regions = GetComponentsInChildren<Region>(true);
            }
            return regions;
        }
    }

    public Region CreateRegion(int width, int length, float gridWidth)
    {
        GameObject obj = new GameObject("Region");
        obj.transform.SetParent(this.transform);

        Region region = obj.AddComponent<Region>();
        region.gridWidth = gridWidth;
        region.width = width;
        region.length = length;
        // The fields are set before Create, which reads them to size the flags and mesh. The name
        // counts all child regions, so the third becomes Region3.
        region.Create();

        regions = GetComponentsInChildren<Region>(true);

        region.name = "Region" + regions.Length;

        return region;
    }

    public RegionType GetRegionType(Vector3 pos)
    {
        var region = GetRegion(pos);
        if (region != null)
            return region.GetRegionType(pos);

        return RegionType.Default;
    }

    /// <summary>
    /// Returns the first region in child order whose Pos2Grid accepts pos, skipping destroyed
    /// entries, or null.
    /// </summary>
    public Region GetRegion(Vector3 pos)
    {
       var _regions = Regions;
       if (_regions == null)
           return null;

        Vector3 grid = -1 * Vector3.one;
        for (int i = 0; i < _regions.Length; ++i)
        {
            Region region = _regions[i];
            if (region == null)
                continue;

            if (region.Pos2Grid(pos, out grid))
            {
                return region;
            }
        }
        return null;
    }
    
}
