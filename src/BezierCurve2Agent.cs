/*
 * Evaluates a quadratic Bézier curve from three control points fixed at construction.
 */
using UnityEngine;

public class BezierCurve2Agent
{
    /// <summary>
    /// 贝塞尔曲线2 阶的所有参数
    /// </summary>
    Vector3 _p1 = Vector3.zero;
    Vector3 _p2 = Vector3.zero;
    Vector3 _p3 = Vector3.zero;
    public BezierCurve2Agent(Vector3 p1,Vector3 p2,Vector3 p3)
    {
        _p1 = p1;
        _p2 = p2;
        _p3 = p3;
    }
    /// <summary>
    /// 获得t时间的坐标
    /// </summary>
    /// <param name="t">比例 0-1</param>
    public Vector3 Pos(float t)
    {
        t = Mathf.Clamp01(t);
        // Weights (1-t)², 2t(1-t) and t² sum to 1; at t=0.5 they are 0.25, 0.5 and 0.25.
        Vector3 P = _p1 * Mathf.Pow((1 - t), 2) + _p2 * (2 * t * (1 - t)) + _p3 * (t * t);
        return P;

    }
}
