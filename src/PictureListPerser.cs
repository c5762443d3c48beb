/*
 * Reads a property-list XML sprite atlas description and cuts the matching texture into Unity
 * sprites. The constructor passes the XML text to m_perser, which gets frame records from the
 * static PerserPlist, sorts them by name and creates one Sprite per record. PerserPlist and
 * PerserBorder walk the same plist layout, where each dict holds alternating key and value
 * children, and both return null as soon as the layout or a value does not match. m_tryGetVector2
 * turns the comma-separated numbers inside those values into Vector2 pairs.
 */
using System.Xml;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class PictureListPerser
{
    /// <summary>
    /// Filled and then ordered by m_perser; after a successful parse, Sprites holds the sprite for
    /// each entry at the same index.
    /// </summary>
    public List<PictureInfo> pictureInfos = new List<PictureInfo>();
    private Texture2D Picture;
    /// <summary>
    /// True only when both constructor inputs were non-null and m_perser found at least one frame
    /// and built its sprites.
    /// </summary>
    private bool m_inited;
	public List<Sprite> Sprites =new List<Sprite>();
    public PictureListPerser(Texture2D picture, TextAsset plist)
    {
        // A null texture or plist leaves the parser uninitialised, with both lists empty and the
        // XML never read.
        if ((picture == null) || (plist == null))
        {
            m_inited = false;
        }
        else
        {
            this.Picture = picture;
            m_inited = m_perser(plist.text);
        }
    }

    public bool Inited
    {
        get
        {
            return this.m_inited;
        }
    }

    /// <summary>
    /// Reads numbers two at a time, so "1,2,3,4" gives (1,2) and (3,4). An empty string, an odd
    /// count or any number float.TryParse rejects returns false with r still null, so callers never
    /// see a partial array.
    /// </summary>
    private static bool m_tryGetVector2(string s, out Vector2[] r)
    {
        r = null;
        if (string.IsNullOrEmpty(s))
        {
            return false;
        }
        string[] strArray = s.Split(new char[] { ',' });
        if ((strArray == null) || ((strArray.Length % 2) != 0))
        {
            return false;
        }
        List<Vector2> list = new List<Vector2>();
        for (int i = 0; i < (strArray.Length / 2); i++)
        {
            float num2;
            float num3;
            if (!float.TryParse(strArray[i * 2], out num2))
            {
                return false;
            }
            if (!float.TryParse(strArray[(i * 2) + 1], out num3))
            {
                return false;
            }
            list.Add(new Vector2(num2, num3));
        }
        r = list.ToArray();
        return true;
    }

    private bool m_perser(string xmldata)
    {
        if (Picture == null)
        {
            return false;
        }

        this.pictureInfos.AddRange(PerserPlist(xmldata));
        if (pictureInfos.Count == 0)
        {
            return false;
        }

        // Shorter names sort first, and names of equal length fall back to string comparison, so
        // "icon_2" comes before "icon_10" although plain comparison would put it after.
        pictureInfos.Sort(delegate (PictureInfo info1, PictureInfo info2)
        {
            if (info1.name.Length < info2.name.Length)
            {
                return -1;
            }
            else if (info1.name.Length > info2.name.Length)
            {
                return 1;
            }
            return info1.name.CompareTo(info2.name);
        });

        for (int i = 0; i < pictureInfos.Count; i++)
        {
            PictureInfo info = pictureInfos[i];
            int x = (int)info.postion.x;
            int y = (int)info.postion.y;

            int width = (int)info.size.x;
            int height = (int)info.size.y;
            // For a rotated frame the region in the texture has its width and height swapped; the
            // sprite is cut from that region as stored and is not turned back.
            if (info.rotated)
            {
                width = (int)info.size.y;
                height = (int)info.size.x;
            }

            // Plist y counts from the top while Unity textures count from the bottom, so y is
            // flipped: on a 512-high texture, a frame at y 10 with height 50 starts at 512 - 10 -
            // 50 = 452. The sprite pivots on its centre at 100 pixels per unit.
            Sprite sprite = Sprite.Create(Picture, new Rect(x, Picture.height - y - height, width, height), new Vector2(0.5f, 0.5f), 100.0f); //sprite -> image;
            sprite.name = info.name;
            Sprites.Add(sprite);
            info.picture = sprite;
        }
        return true;
    }

    public void Clear()
    {
    }

    /// <summary>
    /// Walks the plist the same way as PerserPlist but looks for the top-level "borders" key. Each
    /// entry's "border" value "{{x,y},{w,h}}" becomes a Rect with position (x,y) and size (w,h).
    /// Other keys inside an entry are ignored.
    /// </summary>
    public static PictureBorder[] PerserBorder(string borderdata)
    {
        List<PictureBorder> list = new List<PictureBorder>();

        XmlDocument xmldoc = new XmlDocument();
        xmldoc.LoadXml(borderdata);
        XmlNode root = xmldoc.SelectSingleNode("plist");
        XmlNode dict = root.SelectSingleNode("dict");
        XmlNodeList nl = dict.ChildNodes;
        XmlNode framesNodes = null;
        // A dict must alternate key and value children, so an empty dict or an odd child count is
        // rejected with null.
        if ((nl.Count == 0) || ((nl.Count % 2) != 0))
        {
            return null;
        }
        for (int i = 0; i < (nl.Count / 2); i++)
        {
            XmlNode key = nl.Item(i * 2);
            if (string.Compare(key.Name, "key", true) != 0)
            {
                return null;
            }
            string val = key.InnerText;
            if (string.Compare(val, "borders", true) == 0)
            {
                framesNodes = nl.Item((i * 2) + 1);
                break;
            }
        }

        if (framesNodes == null)
        {
            return null;
        }
        nl = framesNodes.ChildNodes;

        if ((nl.Count == 0) || ((nl.Count % 2) != 0))
        {
            return null;
        }
        for (int j = 0; j < (nl.Count / 2); j++)
        {
            XmlNode key = nl.Item(j * 2);
            if (string.Compare(key.Name, "key", true) != 0)
            {
                return null;
            }

            XmlNode info = nl.Item((j * 2) + 1);
            XmlNodeList infoitems = info.ChildNodes;
            if ((infoitems.Count == 0) || ((infoitems.Count % 2) != 0))
            {
                return null;
            }

            PictureBorder pi = new PictureBorder();
            pi.name = key.InnerText;
            for (int k = 0; k < (infoitems.Count / 2); k++)
            {
                XmlNode n1 = infoitems.Item(k * 2);
                if (string.Compare(n1.Name, "key", true) != 0)
                {
                    return null;
                }

                XmlNode n2 = infoitems.Item((k * 2) + 1);
                string n1Value = n1.InnerText;
                string n2Name = n2.Name;
                string n2Value = n2.InnerText;

                if (string.Compare(n1Value, "border", true) == 0)
                {
                    n2Value = n2Value.Replace("{", string.Empty);
                    n2Value = n2Value.Replace("}", string.Empty);

                    Vector2[] v;
                    if (!m_tryGetVector2(n2Value, out v))
                    {
                        return null;
                    }
                    if (v.Length != 2)
                    {
                        return null;
                    }
                    pi.border = new Rect(v[0], v[1]);
                }
            }

            list.Add(pi);
        }

        return list.ToArray();
    }

    /// <summary>
    /// Returns one PictureInfo per entry under the top-level "frames" key, in document order. It
    /// returns null if any key/value pairing or recognised value fails to parse. Unknown keys are
    /// skipped, so the fields they would fill keep their defaults.
    /// </summary>
    public static PictureInfo[] PerserPlist(string xmldata)
    {
        List<PictureInfo> list = new List<PictureInfo>();

        XmlDocument xmldoc = new XmlDocument();
        xmldoc.LoadXml(xmldata);
        XmlNode root = xmldoc.SelectSingleNode("plist");
        XmlNode dict = root.SelectSingleNode("dict");
        XmlNodeList nl = dict.ChildNodes;
        XmlNode framesNodes = null;
        if ((nl.Count == 0) || ((nl.Count % 2) != 0))
        {
            return null;
        }
        // Even-indexed children must be key elements. The value that follows the first "frames"
        // key, matched ignoring case, holds the frame entries.
        for (int i = 0; i < (nl.Count / 2); i++)
        {
            XmlNode key = nl.Item(i * 2);
            if (string.Compare(key.Name, "key", true) != 0)
            {
                return null;
            }
            string val = key.InnerText;
            if (string.Compare(val, "frames", true) == 0)
            {
                framesNodes = nl.Item((i * 2) + 1);
                break;
            }
        }

        if (framesNodes == null)
        {
            return null;
        }
        nl = framesNodes.ChildNodes;

        if ((nl.Count == 0) || ((nl.Count % 2) != 0))
        {
            return null;
        }
        for (int j = 0; j < (nl.Count / 2); j++)
        {
            XmlNode key = nl.Item(j * 2);
            if (string.Compare(key.Name, "key", true) != 0)
            {
                return null;
            }

            XmlNode info = nl.Item((j * 2) + 1);
            XmlNodeList infoitems = info.ChildNodes;
            if ((infoitems.Count == 0) || ((infoitems.Count % 2) != 0))
            {
                return null;
            }

            PictureInfo pi = new PictureInfo();
            pi.name = key.InnerText;
            for (int k = 0; k < (infoitems.Count / 2); k++)
            {
                XmlNode n1 = infoitems.Item(k * 2);
                if (string.Compare(n1.Name, "key", true) != 0)
                {
                    return null;
                }

                XmlNode n2 = infoitems.Item((k * 2) + 1);
                string n1Value = n1.InnerText;
                string n2Name = n2.Name;
                string n2Value = n2.InnerText;

                if (string.Compare(n1Value, "frame", true) == 0)
                {
                    // Dropping the braces turns "{{4,8},{32,16}}" into "4,8,32,16", which gives
                    // position (4,8) and size (32,16).
                    n2Value = n2Value.Replace("{", string.Empty);
                    n2Value = n2Value.Replace("}", string.Empty);

                    Vector2[] v;
                    if (!m_tryGetVector2(n2Value, out v))
                    {
                        return null;
                    }
                    if (v.Length != 2)
                    {
                        return null;
                    }
                    pi.postion = v[0];
                    pi.size = v[1];
                }

                else if (string.Compare(n1Value, "offset", true) == 0)
                {
                    // An offset such as "{2,-3}" holds a single pair, so exactly one vector is
                    // required.
                    n2Value = n2Value.Replace("{", string.Empty);
                    n2Value = n2Value.Replace("}", string.Empty);

                    Vector2[] v;
                    if (!m_tryGetVector2(n2Value, out v))
                    {
                        return null;
                    }
                    if (v.Length != 1)
                    {
                        return null;
                    }
                    pi.center_offset = v[0];
                }

                else if (string.Compare(n1Value, "rotated", true) == 0)
                {
                    bool b;
                    // Plist booleans are empty <true/> or <false/> elements, so the value is read
                    // from the element name rather than from its text.
                    if (!bool.TryParse(n2Name, out b))
                    {
                        return null;
                    }
                    pi.rotated = b;
                }

                else if (string.Compare(n1Value, "sourceColorRect", true) == 0)
                {
                    n2Value = n2Value.Replace("{", string.Empty);
                    n2Value = n2Value.Replace("}", string.Empty);

                    Vector2[] v;
                    if (!m_tryGetVector2(n2Value, out v))
                    {
                        return null;
                    }
                    if (v.Length != 2)
                    {
                        return null;
                    }
                    // sourceColorRect carries a position and a size, but only the position is
                    // kept.
                    pi.source_offset = v[0];
                }
                else if (string.Compare(n1Value, "sourceSize", true) == 0)
                {
                    n2Value = n2Value.Replace("{", string.Empty);
                    n2Value = n2Value.Replace("}", string.Empty);

                    Vector2[] v;
                    if (!m_tryGetVector2(n2Value, out v))
                    {
                        return null;
                    }
                    if (v.Length != 1)
                    {
                        return null;
                    }
                    pi.source_size = v[0];
                }
            }

            list.Add(pi);
        }

        return list.ToArray();
    }
}
