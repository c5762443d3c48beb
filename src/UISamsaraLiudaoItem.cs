/*
 * Component holding a start angle, an end angle and an index as public fields.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISamsaraLiudaoItem : MonoBehaviour
{
    public float startAngle;
    public float endAngle;

    public int LiudaoIndex;
}
