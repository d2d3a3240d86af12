/*
 * Moves a traveller along a chain of local-space points over a fixed time, easing it toward a
 * moving target each frame, then calls ExitPipe.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A basic pipe, made of (almost) straight lines.
/// Will keep speed, linear.
/// </summary>
public class PipeBasic : Pipe
{
    public float time = 1f;
    public Vector2[] points;

    public float followFactor = 0.3f;

    public override IEnumerator TravelCo(ITravelAble t)
    {
        float start = Time.time;
        Vector2 startPoint = t.GetPosition();
        while (Time.time - start < time)
        {
            float percent = (Time.time - start) / time;
            // Time is split evenly across the points. With 4 points at 50%, pointpercent is 2.0,
            // so the target is points[1] lerped to points[2] by 0. Because percent stays below 1,
            // the index stays in range.
            float pointpercent = percent * points.Length;
            float percentinpoint = pointpercent % 1.0f;
            int topoint = Mathf.FloorToInt(pointpercent);
            Vector2 goal = transform.TransformPoint(points[topoint]);
            Vector2 previousgoal = (topoint>0) ? (Vector2)transform.TransformPoint(points[topoint-1]) : startPoint;

            Vector2 actualGoal = Vector2.Lerp(previousgoal, goal, percentinpoint);

            Debug.DrawLine(t.GetPosition(), actualGoal);
            // Each frame covers only followFactor of the gap, so the traveller trails the path.
            t.SetPosition(Vector2.Lerp(t.GetPosition(),actualGoal, followFactor));
            
            yield return null;
        }

        t.SetPosition(Vector2.Lerp(t.GetPosition(), transform.TransformPoint(points[points.Length-1]), followFactor));

        yield return null;
        
        t.ExitPipe(this);
    }
}
