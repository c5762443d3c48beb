/*
 * Paints a rectangular grid of cells with surface types and shows them as a vertex-coloured plane.
 * The grid is width by length world units cut into cells of gridWidth. flags holds one RegionType
 * per cell, row by row, and the child mesh has one vertex per cell corner, coloured from
 * RegionColors. Create sizes the flags and builds the mesh, SetFlag paints a square brush into
 * both flags and mesh colours, ReDraw repaints every colour from flags, and GetRegionType reads a
 * cell back from a world position. Flags and mesh must share the same segment counts for the index
 * arithmetic to line up.
 */
using System;
using UnityEngine;


public enum RegionType : byte
{
    Default = 0,
    Grass = 1,//草地
    Concrete = 2,//水泥
    Wood = 3,//木板
    Water = 4,//水
    Sand = 5,//沙子
    Snow = 6,//雪
    Iron = 7,//铁皮
    Gravel = 8,//砾石
    Max
}

[ExecuteInEditMode]
public partial class Region : MonoBehaviour
{
    /// <summary>
    /// Indexed by the RegionType value through RegionMgr.GetFlogColor, so entry 0 (clear) is what
    /// Default cells show.
    /// </summary>
    public static readonly Color[] RegionColors = new Color[]{ 
        Color.clear,
        Color.green,
        new Color(0,0.5f,0,1),
        Color.magenta,
        Color.yellow,
        Color.blue,
        new Color(0,0,0.5f,1),
        Color.cyan,
       Color.black,
        Color.grey,
        Color.white,
        Color.red,
        new Color(0.5f,1,0),
        new Color(0.5f,1,0.2f),
        new Color(0.5f,1,0.5f),
        new Color(0.1f,0.5f,1),
        Color.clear,
    };

    public int width = 0;
    public int length = 0;
    public float gridWidth = 1;
    public RegionType[] flags;

    /// <summary>
    /// Segment counts from the last SetSize call; Create compares against these to decide whether
    /// anything changed.
    /// </summary>
    private int lastWidthSegments = 0;
    private int lastLengthSegments = 0;
    /// <summary>
    /// Counts held before the latest SetSize call; CreateFlags uses them as the old grid shape when
    /// resampling flags.
    /// </summary>
    private int prevWidthSegments = 0;
    private int prevLengthSegments = 0;
    private Mesh mesh;
    private Renderer m_plane;
    public static Material m_material;

    /// <summary>
    /// Returns Default when flags is unset, when Pos2Grid rejects the position, or when the
    /// computed index runs past flags. grid.x is the column and grid.y the row; e.g. with width 10
    /// and gridWidth 0.5 there are 20 columns, so grid (3, 2) reads flags[43].
    /// </summary>
    public RegionType GetRegionType(Vector3 pos)
    {
        RegionType regionType = RegionType.Default;
        if (flags == null)
            return regionType;

        Vector3 grid;
        if (Pos2Grid(pos, out grid))
        {
            int index = (int)grid.y * (int)(width / gridWidth) + (int)grid.x;
            if (index < flags.Length)
            {
                regionType = flags[index];
            }
        }
        return regionType;
    }

    /// <summary>
    /// Truncated division, e.g. width 10 with gridWidth 3 gives 3 columns, so a partial strip at
    /// the edge gets no cell; lengthSegments works the same way.
    /// </summary>
    private int widthSegments
    {
        get { return (int)(width / gridWidth); }
    }

    public int lengthSegments
    {
        get { return (int)(length / gridWidth); }
    }

    /// <summary>
    /// Copies last* into prev* on every call, then stores the current widthSegments and
    /// lengthSegments in last* and returns true only when at least one of them changed.
    /// </summary>
    private bool SetSize(int width, int len)
    {
        bool ret = false;
        prevWidthSegments = lastWidthSegments;
        prevLengthSegments = lastLengthSegments;
        if (lastWidthSegments != widthSegments)
        {
            lastWidthSegments = widthSegments;
            ret = true;
        }

        if (lastLengthSegments != lengthSegments)
        {
            lastLengthSegments = lengthSegments;
            ret = true;
        }

        return ret;
    }

    /// <summary>
    /// Paints a brushSize by brushSize square starting brushSize/2 cells (integer division) before
    /// grid on each axis: brush 5 at (10,10) covers columns and rows 8 to 12, brush 4 covers 8 to
    /// 11. Off-grid cells are skipped inside _SetFlag. The colours are read once, edited for all
    /// cells, then assigned back, because Mesh.colors32 returns a copy.
    /// </summary>
    public void SetFlag(int brushSize, Vector3 grid, RegionType flag)
    {
        var _mesh = Mesh;
        if (_mesh == null)
        {
            Debug.LogWarning("Mesh is null!");
            return;
        }
        Color32[] colors = _mesh.colors32;

        int beginy = (int)(grid.y - brushSize / 2);
        int beginx = (int)(grid.x - brushSize / 2);

        for (int j = 0; j < brushSize; ++j)
        {
            grid.y = beginy + j;
            for (int i = 0; i < brushSize; ++i)
            {
                grid.x = beginx + i;
                _SetFlag(grid, flag, colors);
            }
        }

        _mesh.colors32 = colors;
    }
    /// <summary>
    /// Writes one cell's flag and its colour onto its four corner vertices. Vertex rows have
    /// widthSegments + 1 entries, so with 20 columns cell (3, 2) touches vertices 45, 46, 66 and
    /// 67; a corner shared with a neighbour keeps whichever colour was written last.
    /// </summary>
    private void _SetFlag(Vector3 grid, RegionType flag, Color32[] colors)
    {
        if (flags == null)
            return;

        // Columns outside the grid are rejected here because they would otherwise land in the
        // neighbouring row; rows are bounded by the flags index check below.
        if (grid.x < 0 || grid.x >= widthSegments)
            return;

        int index = (int)(grid.y * widthSegments + grid.x);
        if (index >= flags.Length || index < 0)
        {
            return;
        }
        flags[index] = flag;

        int _widthSegments = widthSegments + 1;

        var color = RegionMgr.GetFlogColor(flag);

        int color1 = (int)(grid.y * _widthSegments + grid.x);
        int color2 = (int)(grid.y * _widthSegments + grid.x + 1);
        int color3 = (int)((grid.y + 1) * _widthSegments + grid.x);
        int color4 = (int)((grid.y + 1) * _widthSegments + grid.x + 1);

        colors[color1] = color;
        colors[color2] = color;
        colors[color3] = color;
        colors[color4] = color;
    }

    /// <summary>
    /// Runs in edit mode too, so a saved flags array is painted onto the mesh when the object
    /// loads.
    /// </summary>
    void Awake()
    {
        ReDraw();
    }

    /// <summary>
    /// Also gives the plane renderer the shared material when it has none. Colours are rebuilt in
    /// row order, so a corner shared by several cells ends with the colour of the cell with the
    /// highest row, then the highest column.
    /// </summary>
    public void ReDraw()
    {
        if (Plane.sharedMaterial == null)
        {
            Plane.sharedMaterial = Material;
        }

        var _mesh = Mesh;
        if (flags == null || _mesh == null)
            return;

        Color32[] colors = _mesh.colors32;

        int _widthSegments = widthSegments + 1;

        // An index past the end of flags or colors, such as flags shorter than the segment counts,
        // throws inside the loop; the exception is logged and the colours written so far are still
        // applied below.
        try
        {
            for (int j = 0; j < lengthSegments; ++j)
            {
                for (int i = 0; i < widthSegments; ++i)
                {
                    var color = RegionMgr.GetFlogColor(flags[j * widthSegments + i]);

                    int color1 = j *_widthSegments + i;
                    int color2 = j*_widthSegments + i + 1;
                    int color3 = (j + 1) * _widthSegments + i;
                    int color4 = (j + 1)*_widthSegments + i + 1;

                    colors[color1] = color;
                    colors[color2] = color;
                    colors[color3] = color;
                    colors[color4] = color;
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.LogException(e);
        }
     
        _mesh.colors32 = colors;
    }

    /// <summary>
    /// Cached on first use from the sharedMesh of the first MeshFilter on this object or its
    /// children, so edits go to that shared mesh.
    /// </summary>
    public Mesh Mesh
    {
        get
        {
            if (mesh== null)
            {
                MeshFilter mehsFilter = GetComponentInChildren<MeshFilter>();
                if (mehsFilter != null)
                {
                    mesh = mehsFilter.sharedMesh;
                }
            }
            return mesh;
        }
    }

    public Renderer Plane
    {
        get
        {
            if (m_plane == null)
            {
                m_plane = GetComponentInChildren<Renderer>();
            }
            return m_plane;
        }
    }

    /// <summary>
    /// One material shared by all regions, built once from the TO/VetexColor shader.
    /// </summary>
    public static Material Material
    {
        get
        {
            if (m_material == null)
            {
                m_material = new Material(Shader.Find("TO/VetexColor"));
            }
            return m_material;
        }
    }

    /// <summary>
    /// Does nothing when the segment counts equal those of the previous Create, so calling it again
    /// with the same size keeps the existing mesh and flags. The child named Plane is reused or
    /// made, and its EditorOnly tag keeps it out of player builds.
    /// </summary>
    public void Create()
    {

        if (Material == null)
        {
            Debug.LogError("region's Material is null!");
            return;
        }


        if (!SetSize(width, length))
            return;

        string meshName = "Plane";
        Transform planeObj = transform.Find(meshName);
        if (planeObj == null)
        {
            planeObj = new GameObject(meshName, typeof(MeshFilter), typeof(MeshRenderer)).transform;
        }

        MeshFilter meshFilter = planeObj.GetComponent<MeshFilter>();
        MeshRenderer meshRenderer = planeObj.GetComponent<MeshRenderer>();
        // A found Plane missing either component is left in place and a fresh object is made and
        // parented instead.
        if (meshFilter == null || meshRenderer == null)
        {
            planeObj = new GameObject(meshName, typeof(MeshFilter), typeof(MeshRenderer)).transform;
            meshFilter = planeObj.GetComponent<MeshFilter>();
            meshRenderer = planeObj.GetComponent<MeshRenderer>();
        }

        meshRenderer.sharedMaterial = Material;

        planeObj.gameObject.tag = "EditorOnly";

        planeObj.SetParent(transform);

        // Flags must be resized before CreateMesh, which reads them to colour the new vertices.
        CreateFlags();

        mesh = CreateMesh();

        meshFilter.sharedMesh = mesh;
    }

    /// <summary>
    /// Builds a plane in the local XY plane centred on the origin, one vertex per cell corner: 20
    /// by 10 cells give 21 * 11 = 231 vertices and 20 * 10 * 6 = 1200 triangle indices. UVs
    /// alternate between 0 and 1 from vertex to vertex. Any exception is logged and null is
    /// returned.
    /// </summary>
    private Mesh CreateMesh()
    {

        if (widthSegments < 0 || lengthSegments < 0)
            return null;

        try
        {

            Mesh mesh = new Mesh();
            mesh.name = name;

            int _widthSegments = widthSegments + 1;
            int _lengthSegments = lengthSegments + 1;
            int indexCount = widthSegments * lengthSegments * 6;
            int vertexCount = _widthSegments * _lengthSegments;

            Vector3[] vertices = new Vector3[vertexCount];
            Vector2[] uv = new Vector2[vertexCount];
            int[] indices = new int[indexCount];

            int i = 0;
            for (float y = 0.0f; y < _lengthSegments; y++)
            {
                for (float x = 0.0f; x < _widthSegments; x++)
                {
                    vertices[i] = new Vector3(x*gridWidth - width/2.0f, y*gridWidth - length/2.0f, 0.0f);
                    uv[i] = new Vector2(y%2, x%2);
                    i++;
                }
            }
            i = 0;
            // Each cell becomes two triangles over its corners a = (x, y), b = (x+1, y), c = (x,
            // y+1), d = (x+1, y+1), in the order a, c, b and c, d, b.
            for (int y = 0; y < lengthSegments; y++)
            {
                for (int x = 0; x < widthSegments; x++)
                {
                    indices[i] = (y*_widthSegments) + x;
                    indices[i + 1] = ((y + 1)*_widthSegments) + x;
                    indices[i + 2] = (y*_widthSegments) + x + 1;

                    indices[i + 3] = ((y + 1)*_widthSegments) + x;
                    indices[i + 4] = ((y + 1)*_widthSegments) + x + 1;
                    indices[i + 5] = (y*_widthSegments) + x + 1;
                    i += 6;
                }
            }

            mesh.vertices = vertices;
            mesh.uv = uv;
            mesh.triangles = indices;

            Color32[] colors = new Color32[vertexCount];
            for (int y = 0; y < lengthSegments; y++)
            {
                for (int x = 0; x < widthSegments; x++)
                {
                    int index = y * widthSegments + x;
                    if (index >= flags.Length && index < 0)
                    {
                        Debug.LogErrorFormat("Set flag  index out of size:{0}", index);
                    }
                    else
                    {
                        // Colours are filled through _SetFlag, which also writes each flag back
                        // into flags unchanged.
                        _SetFlag(new Vector3(x, y, 0), flags[index], colors);
                    }
                    
                }
            }

            mesh.colors32 = colors;

            mesh.RecalculateNormals();
            mesh.RecalculateBounds();



            return mesh;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return null;
        }
    }

    /// <summary>
    /// With no flags, a blank array of Default cells is made. Otherwise the old flags are
    /// resampled: new cell (i, j) takes old cell ((int)(i * ratio_width), (int)(j * ratio_length)),
    /// so going from 10 to 20 columns maps new columns 4 and 5 to old column 2, and going from 20
    /// to 10 new column 3 reads old column 6.
    /// </summary>
    private bool CreateFlags()
    {
        if (flags == null)
        {
            flags = new RegionType[widthSegments * lengthSegments];
        }
        else
        {
            // Ratio of old to new segment count. SetSize keeps the counts from before this Create;
            // when none are known the current counts are used, so the ratio works out to 1.
            int oldWidthSegments = prevWidthSegments > 0 ? prevWidthSegments : widthSegments;
            int oldLengthSegments = prevLengthSegments > 0 ? prevLengthSegments : lengthSegments;
            float offRatio_width = (float)oldWidthSegments / widthSegments; // 原来的宽 是现在宽的几倍
            float offRatio_length = (float)oldLengthSegments / lengthSegments;
            RegionType[] _flags = new RegionType[widthSegments * lengthSegments];
            int count = 0;
            for (int j = 0; j < lengthSegments; ++j)
            {
                for (int i = 0; i < widthSegments; ++i)
                {
                    int _index = (int)(j * offRatio_length) * oldWidthSegments + (int)(i * offRatio_width);
                    // Only source indices inside the old array are copied.
                    if (_index < flags.Length)
                        _flags[count++] = flags[_index];
                }
            }
            flags = _flags;
        }
        return true;
    }

}
