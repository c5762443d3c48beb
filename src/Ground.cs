using UnityEngine;

/// <summary>
/// The XueYu map under the entities: the map picture, a collider that taps hit, and the fog, one
/// object a hidden tile under "_Fog" that goes when the tile is seen. Positions are local to the
/// world's root, in Unity units.
/// </summary>
public class Ground
{
    Transform m_root;
    Transform m_fog;
    int m_width;
    int m_height;
    float m_tileUnit;

    public BoxCollider collider { get; private set; }

    /// <summary>
    /// A z in front of the fog.
    /// </summary>
    public float OverFogHeight
    {
        get { return m_fog.localPosition.z - 1f; }
    }

    public Ground(Transform root, string map, int width, int height, int tilePx, float unit2Px)
    {
        m_root = root;
        m_width = width;
        m_height = height;
        m_tileUnit = tilePx / unit2Px;
        Vector3 size = new Vector3(width * m_tileUnit, height * m_tileUnit, 1);

        Transform ground = root.SafeGetChild("_Ground");
        ground.localPosition = new Vector3(size.x / 2, size.y / 2, 1);
        ground.gameObject.SafeAddComponent<SpriteRenderer>().sprite = ResourceMgr.Load<Sprite>("Map/" + map);
        collider = ground.gameObject.SafeAddComponent<BoxCollider>();
        collider.size = size;

        m_fog = root.SafeGetChild("_Fog");
        m_fog.localPosition = new Vector3(0, 0, -10);
    }

    public void Init(bool[,] visible)
    {
        m_fog.RemoveChilds();
        for (int x = 0; x < m_width; x++)
        {
            for (int y = 0; y < m_height; y++)
            {
                if (visible != null && visible[x, y])
                    continue;
                GameObject f = new GameObject(x + "_" + y);
                f.transform.SetParent(m_fog);
                f.transform.localPosition = Grid2Pos(new GroundPoint(x, y));
            }
        }
    }

    public Vector3 Grid2Pos(GroundPoint p)
    {
        return new Vector3((p.x + 0.5f) * m_tileUnit, (p.y + 0.5f) * m_tileUnit, 0);
    }

    /// <summary>
    /// The tile under a world point.
    /// </summary>
    public GroundPoint Pos2Grid(Vector3 pos)
    {
        Vector3 p = m_root.InverseTransformPoint(pos);
        return new GroundPoint(Mathf.FloorToInt(p.x / m_tileUnit), Mathf.FloorToInt(p.y / m_tileUnit));
    }

    public void DisperseFog(int x, int y)
    {
        Transform f = m_fog.Find(x + "_" + y);
        if (f != null)
            GameObject.Destroy(f.gameObject);
    }
}
