/*
 * At startup, builds a sagging cable line for each side: each pair of neighbouring reference
 * transforms becomes a three-point Bezier curve whose middle point is pulled downward, and the
 * sampled points are joined and given to that side's LineRenderer.
 */
using System.Collections.Generic;
using UnityEngine;

public class LineGen : MonoBehaviour
{
    
    [SerializeField] private LineRenderer lineRendererL;
    [SerializeField] private LineRenderer lineRendererR;
    [SerializeField] private List<Transform> lineReffsL;
    [SerializeField] private List<Transform> lineReffsR;
    [SerializeField] private int curveAccuracy;
    [SerializeField] private float sagVal = 2f;
    // Update is called once per frame
    void Update(){}
    
    private void Awake()
    {
        CreateLine(lineReffsL, lineRendererL);
        CreateLine(lineReffsR, lineRendererR);
    }
    
    void CreateLine(List<Transform> powerLinePoints , LineRenderer lineRendererIn)
    {
        if(lineRendererIn == null || powerLinePoints == null) return;
        List<Vector3> pos = new List<Vector3>();

        // With fewer than two reference points there are no spans, so the renderer gets zero
        // positions.
        for (int i = 0; i < powerLinePoints.Count-1; i++)
        {
            Vector3 p1 = powerLinePoints[i].position;
            Vector3 p2 = powerLinePoints[i+1].position;
            float d = (p2-p1).magnitude;
            Vector3 u = (p2-p1).normalized;
            // Gives world down with its part along the span removed, so steep spans sag less and
            // vertical spans not at all.
            Vector3 sag = Vector3.Cross(Vector3.Cross(u, new Vector3(0,-1,0)), u);
            
            //Draw Curve start
            BezierCurve tempCurve = new BezierCurve();
            tempCurve.controlPoints.Add(p1);
            // Example: p1 (0,0,0), p2 (10,0,0), sagVal 2 gives middle control point (5,-2,0).
            tempCurve.controlPoints.Add(p1 + d/2 * u + sagVal * sag);
            tempCurve.controlPoints.Add(p2);
            tempCurve.CalculateCurve(curveAccuracy);
            
            pos = Utilities.AddLists(pos, tempCurve.Points);
            //Draw Curve end
        }
        
        lineRendererIn.positionCount = pos.Count;
        lineRendererIn.SetPositions(Utilities.ListToArr(pos));
    }
}
