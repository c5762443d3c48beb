using UnityEngine;

/// <summary>
/// The XueYu world's orthographic camera: looks at a point of the map, follows drags, and keeps
/// its centre inside the part of the map that has been seen (a rect of tiles).
/// </summary>
public class CameraCtrl
{
    int m_tilePx;
    SimpleRect m_viewRect;

    public Camera Camera { get; private set; }

    /// <summary>
    /// Screen pixels per Unity unit.
    /// </summary>
    public float Unit2Px
    {
        get { return Camera.pixelHeight / (2f * Camera.orthographicSize); }
    }

    float TileUnit
    {
        get { return m_tilePx / Unit2Px; }
    }

    public void Init(Camera camera, int width, int height, int tilePx)
    {
        Camera = camera;
        m_tilePx = tilePx;
        m_viewRect = new SimpleRect(0, 0, width, height);
    }

    public void SetViewRect(SimpleRect rc)
    {
        if (rc == null)
            return;
        m_viewRect = rc;
        LookAt(Camera.transform.position);
    }

    public void LookAt(Vector3 pos)
    {
        float t = TileUnit;
        pos.x = Mathf.Clamp(pos.x, m_viewRect.xMin * t, (m_viewRect.xMax + 1) * t);
        pos.y = Mathf.Clamp(pos.y, m_viewRect.yMin * t, (m_viewRect.yMax + 1) * t);
        pos.z = Camera.transform.position.z;
        Camera.transform.position = pos;
    }

    /// <summary>
    /// A drag of move screen pixels: the map follows the finger.
    /// </summary>
    public void viewMove(Vector3 move)
    {
        LookAt(Camera.transform.position - move / Unit2Px);
    }
}
