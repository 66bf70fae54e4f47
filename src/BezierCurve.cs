using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A Bezier curve of any degree through its control points. CalculateCurve samples it at evenly
/// spaced curve parameters, from the first control point to the last.
/// </summary>
public class BezierCurve
{
    public List<Vector3> controlPoints = new List<Vector3>();

    private List<Vector3> points = new List<Vector3>();

    public List<Vector3> Points
    {
        get
        {
            return points;
        }
    }

    /// <summary>
    /// Fills Points with accuracy + 1 points (at least two): the first control point, the curve at
    /// t = i / accuracy, and the last control point. With no control points Points is empty.
    /// </summary>
    public void CalculateCurve(int accuracy)
    {
        points = new List<Vector3>();
        if (controlPoints.Count == 0)
        {
            return;
        }

        int segments = accuracy < 1 ? 1 : accuracy;
        for (int i = 0; i <= segments; i++)
        {
            points.Add(PointAt((float)i / segments));
        }
    }

    /// <summary>
    /// De Casteljau: repeated interpolation between neighbouring points until one is left.
    /// </summary>
    private Vector3 PointAt(float t)
    {
        Vector3[] work = controlPoints.ToArray();
        for (int level = work.Length - 1; level > 0; level--)
        {
            for (int i = 0; i < level; i++)
            {
                work[i] = work[i] * (1f - t) + work[i + 1] * t;
            }
        }
        return work[0];
    }
}
