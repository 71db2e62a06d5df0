// Stands in for the PathCreation asset (old API: GetPoint/GetRotation by time 0..1).
// The path's anchors are the PathCreator's direct child transforms, in order, at their world positions
// (a creator with no children is a one-point path at its own position). Between anchors the path is straight;
// the Bezier control points lie at 1/3 and 2/3 of each segment, so GetPoint(i) with i % 3 == 0 gives the anchors.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PathCreation
{
    public enum EndOfPathInstruction { Stop }

    public class PathCreator : MonoBehaviour
    {
        public VertexPath path => new VertexPath(Anchors());
        public BezierPath bezierPath => new BezierPath(Anchors());

        List<Vector3> Anchors()
        {
            var pts = new List<Vector3>();
            foreach (Transform c in transform) pts.Add(c.position);
            if (pts.Count == 0) pts.Add(transform.position);
            return pts;
        }
    }

    public class BezierPath
    {
        readonly List<Vector3> anchors;
        internal BezierPath(List<Vector3> anchors) { this.anchors = anchors; }

        public int NumPoints => 3 * anchors.Count - 2;

        public Vector3 GetPoint(int i)
        {
            int a = i / 3, r = i % 3;
            return r == 0 ? anchors[a] : anchors[a] + (anchors[a + 1] - anchors[a]) * (r / 3f);
        }
    }

    // A polyline; time t in 0..1 is the fraction of its length (Stop clamps t to that range).
    public class VertexPath
    {
        readonly List<Vector3> pts;
        readonly float[] dist;
        readonly float length;

        internal VertexPath(List<Vector3> pts)
        {
            this.pts = pts;
            dist = new float[pts.Count];
            for (int i = 1; i < pts.Count; i++) dist[i] = dist[i - 1] + Vector3.Distance(pts[i - 1], pts[i]);
            length = dist[pts.Count - 1];
        }

        // The segment (i, i+1) holding distance d and the fraction f along it.
        int Segment(float t, out float f)
        {
            float d = Math.Clamp(t, 0f, 1f) * length;
            int i = 0;
            while (i < pts.Count - 2 && d > dist[i + 1]) i++;
            float len = pts.Count > 1 ? dist[i + 1] - dist[i] : 0f;
            f = len > 0 ? (d - dist[i]) / len : 0f;
            return i;
        }

        public Vector3 GetPoint(float t, EndOfPathInstruction end)
        {
            int i = Segment(t, out float f);
            return pts.Count > 1 ? pts[i] + (pts[i + 1] - pts[i]) * f : pts[0];
        }

        public Quaternion GetRotation(float t, EndOfPathInstruction end)
        {
            int i = Segment(t, out _);
            return pts.Count > 1 ? Quaternion.LookRotation(pts[i + 1] - pts[i]) : Quaternion.identity;
        }

        public float GetClosestTimeOnPath(Vector3 p)
        {
            float best = float.MaxValue, bestD = 0;
            for (int i = 0; i + 1 < pts.Count; i++)
            {
                Vector3 a = pts[i], ab = pts[i + 1] - a, ap = p - a;
                float len2 = ab.x * ab.x + ab.y * ab.y + ab.z * ab.z;
                float f = len2 > 0 ? Math.Clamp((ap.x * ab.x + ap.y * ab.y + ap.z * ab.z) / len2, 0f, 1f) : 0f;
                float e = Vector3.Distance(p, a + ab * f);
                if (e < best) { best = e; bestD = dist[i] + (dist[i + 1] - dist[i]) * f; }
            }
            return length > 0 ? bestD / length : 0f;
        }
    }
}
