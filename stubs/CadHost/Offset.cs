// Stand-in for the CAD host: planar curve offsets with corner styles.
using System;
using System.Collections.Generic;
using RMA.OpenNURBS;

namespace RMA.Rhino
{
  public static partial class RhUtil
  {
    /// <summary>
    /// Offsets the curve in the plane through origin with the given normal. A positive distance
    /// goes to the side of tangent x normal, the right of the direction of travel seen from the
    /// normal's tip: outward for a curve running counter-clockwise about the normal (a Rectangle
    /// or a circle in XY with normal +Z grows). The curve's smooth pieces are offset one by one:
    /// lines stay lines, arcs stay arcs about the same centre (one shrinking to nothing is left
    /// out), other curves become cubic spans within the tolerance. Neighbours that overlap are
    /// trimmed where they cross; a gap that a corner opens is closed by the style: 0 none (the gap
    /// stays), 1 sharp (both extended along their tangents until they meet), 2 round (an arc of
    /// radius |distance| about the corner), 3 smooth (a parabola tangent to both), 4 chamfer (a
    /// line). The pieces come back in order; false when nothing is left.
    /// </summary>
    public static bool RhinoOffsetCurve(IOnCurve curve, On3dVector normal, On3dPoint origin, double distance, out OnCurve[] output, double tolerance, double angle_tolerance, int corner_style)
    {
      output = null;
      On3dVector N = new On3dVector(normal);
      if (!(curve is OnCurve) || !N.Unitize()) return false;
      List<OnCurve> src = new List<OnCurve>(), off = new List<OnCurve>();
      SmoothPieces((OnCurve)curve, src);
      foreach (OnCurve c in src) { OnCurve o = OffsetPiece(c, N, distance, tolerance); if (o != null) off.Add(o); }
      int n = off.Count;
      OnCurve[] fill = new OnCurve[n];
      bool closed = curve.IsClosed();
      for (int i = 0; i < (closed ? n : n - 1); i++)
      {
        int j = (i + 1) % n;
        if (off[i] == null || off[j] == null) continue;
        OnCurve A = off[i], B = off[j];
        double s = A.Domain().Max(), u = B.Domain().Min();
        On3dPoint a = A.PointAtEnd(), b = B.PointAtStart();
        On3dVector Ta = A.TangentAt(s, true), Tb = B.TangentAt(u, false);
        if (a.DistanceTo(b) <= tolerance) continue;
        int style = corner_style;
        double ka = 0, kb = 0;
        bool cross = OnUtil.ON_Intersect(new OnLine(a, a + Ta), new OnLine(b, b + Tb), ref ka, ref kb);
        On3dPoint X = a + Ta * ka;
        if ((b - a) * Ta <= 0.0)
        {
          // Overlap: trim both to their crossing (sought from the tangents' crossing); a piece
          // trimmed away is dropped.
          if (cross) { A.GetClosestPoint(X, ref s); B.GetClosestPoint(X, ref u); }
          if (SolveCrossing(A, B, N, ref s, ref u, Deriv))
          {
            if (!A.Trim(new OnInterval(A.Domain().Min(), s))) off[i] = null;
            if (!B.Trim(new OnInterval(u, B.Domain().Max()))) off[j] = null;
            continue;
          }
          style = style == 0 ? 0 : 4;
        }
        bool meet = cross && ka > 0 && kb < 0;
        OnArc arc = new OnArc();
        if (style == 1 && meet)
        {
          if (A is OnLineCurve) A.SetEndPoint(X); else fill[i] = new OnLineCurve(a, X);
          if (B is OnLineCurve) B.SetStartPoint(X); else fill[i] = Join2(fill[i], new OnLineCurve(X, b));
        }
        else if (style == 2 && arc.Create(a, Ta, b)) fill[i] = new OnArcCurve(arc);
        else if (style == 3 && meet)
        {
          OnNurbsCurve q = new OnNurbsCurve(3, false, 3, 3);
          q.SetCV(0, a); q.SetCV(1, X); q.SetCV(2, b);
          for (int k = 0; k < 4; k++) q.SetKnot(k, k < 2 ? 0.0 : 1.0);
          fill[i] = q;
        }
        else if (style != 0) fill[i] = new OnLineCurve(a, b);
      }
      List<OnCurve> res = new List<OnCurve>();
      for (int i = 0; i < n; i++) { if (off[i] != null) res.Add(off[i]); if (fill[i] != null) res.Add(fill[i]); }
      output = res.ToArray();
      return output.Length > 0;
    }

    static OnCurve Join2(OnCurve a, OnCurve b)
    {
      if (a == null) return b;
      OnPolyCurve p = new OnPolyCurve();
      p.Append(a); p.AppendAndMatch(b);
      return p;
    }

    /// <summary>Lines (also inside polylines and poly curves), arcs, and other curves split at their kinks.</summary>
    static void SmoothPieces(OnCurve c, List<OnCurve> list)
    {
      OnPolyCurve pc = c as OnPolyCurve;
      ArrayOn3dPoint pts = new ArrayOn3dPoint();
      if (pc != null) { for (int i = 0; i < pc.Count(); i++) SmoothPieces(pc.SegmentCurve(i), list); }
      else if (c.IsPolyline(pts) > 1)
      {
        for (int i = 1; i < pts.Count(); i++) if (pts[i - 1].DistanceTo(pts[i]) > 0.0) list.Add(new OnLineCurve(pts[i - 1], pts[i]));
      }
      else if (c is OnArcCurve) list.Add(c.DuplicateCurve());
      else
      {
        double t0 = c.Domain().Min(), t1 = c.Domain().Max(), t = t0;
        while (c.GetNextDiscontinuity(IOn.continuity.C1_continuous, t0, t1, ref t) && t < t1)
        {
          OnCurve k = c.DuplicateCurve(); k.Trim(new OnInterval(t0, t)); list.Add(k); t0 = t;
        }
        OnCurve e = c.DuplicateCurve();
        if (t0 > c.Domain().Min()) e.Trim(new OnInterval(t0, t1));
        list.Add(e);
      }
    }

    /// <summary>The side vector (tangent x normal) scaled by d; null for a piece collapsing to nothing.</summary>
    static OnCurve OffsetPiece(OnCurve c, On3dVector N, double d, double tol)
    {
      OnLineCurve l = c as OnLineCurve;
      if (l != null)
      {
        On3dVector v = OnUtil.ON_CrossProduct(l.m_line.Direction(), N);
        if (!v.Unitize()) return null;
        return new OnLineCurve(l.m_line.from + v * d, l.m_line.to + v * d);
      }
      OnArcCurve ac = c as OnArcCurve;
      if (ac != null && ac.m_arc.plane.zaxis.IsParallelTo(N, 1e-6) != 0)
      {
        // The arc turns counter-clockwise about its own z axis.
        OnArc arc = new OnArc(ac.m_arc);
        arc.radius += d * (arc.plane.zaxis * N > 0 ? 1.0 : -1.0);
        if (arc.radius <= 1e-10) return null;
        OnArcCurve r = new OnArcCurve(arc);
        r.SetDomain(ac.Domain().Min(), ac.Domain().Max());
        return r;
      }
      // Cubic Hermite spans through the exact offset points and derivatives, halved until
      // three inner points are within the tolerance.
      Func<double, bool, On3dVector[]> at = (t, left) =>
      {
        On3dVector[] q = Deriv(c, t, left);
        On3dVector nv = OnUtil.ON_CrossProduct(q[2], N);
        double len = nv.Length();
        if (len > 0.0) nv = nv / len;
        return new[] { q[0] + nv * d, q[1] + OnUtil.ON_CrossProduct(q[3], N) * (d / Math.Max(len, 1e-300)) };
      };
      List<OnNurbsCurve> spans = new List<OnNurbsCurve>();
      Action<double, double, int> fit = null;
      fit = (a, b, depth) =>
      {
        On3dVector[] p = at(a, false), q = at(b, true);
        double h = (b - a) / 3.0;
        OnNurbsCurve s = new OnNurbsCurve(3, false, 4, 4);
        s.SetCV(0, P(p[0])); s.SetCV(1, P(p[0] + p[1] * h)); s.SetCV(2, P(q[0] - q[1] * h)); s.SetCV(3, P(q[0]));
        for (int k = 0; k < 6; k++) s.SetKnot(k, k < 3 ? a : b);
        bool ok = true;
        for (int k = 1; k < 4 && ok; k++) ok = s.PointAt(a + (b - a) * k / 4).DistanceTo(P(at(a + (b - a) * k / 4, false)[0])) <= 0.5 * tol;
        if (ok || depth > 12) spans.Add(s);
        else { fit(a, 0.5 * (a + b), depth + 1); fit(0.5 * (a + b), b, depth + 1); }
      };
      double[] br = c.SpanBreaks();
      for (int i = 0; i + 1 < br.Length; i++) fit(br[i], br[i + 1], 0);
      return OnNurbsCurve.JoinSpans(spans);
    }

    static On3dPoint P(On3dVector v) { return new On3dPoint(v.x, v.y, v.z); }

    /// <summary>Point (as a vector), first derivative, unit tangent, and the unit tangent's derivative.</summary>
    static On3dVector[] Deriv(OnCurve c, double t, bool left)
    {
      On3dPoint p; On3dVector d1, d2;
      c.Evaluate(t, left, out p, out d1, out d2);
      On3dVector T = c.TangentAt(t, left);
      double l = d1.Length();
      On3dVector dT = l > 1e-14 ? (d2 - T * (d2 * T)) / l : new On3dVector(0, 0, 0);
      return new[] { p - new On3dPoint(0, 0, 0), d1, T, dT };
    }

    /// <summary>
    /// Newton's method for the parameters s on A and u on B where g(A) = g(B), in the plane of
    /// normal N; g maps a curve's Deriv values to a point and its derivative. True when it
    /// converges with s and u inside the domains.
    /// </summary>
    static bool SolveCrossing(OnCurve A, OnCurve B, On3dVector N, ref double s, ref double u, Func<OnCurve, double, bool, On3dVector[]> g)
    {
      OnInterval da = A.Domain(), db = B.Domain();
      for (int k = 0; k < 60; k++)
      {
        On3dVector[] p = g(A, s, true), q = g(B, u, false);
        On3dVector f = p[0] - q[0], a = p[1], b = -q[1];
        f = f - N * (f * N);
        double det = OnUtil.ON_CrossProduct(a, b) * N;
        if (f.Length() <= 1e-11 * (1.0 + p[0].Length()))
        {
          double ea = 1e-9 * Math.Max(1.0, da.Length()), eb = 1e-9 * Math.Max(1.0, db.Length());
          if (s < da.Min() - ea || s > da.Max() + ea || u < db.Min() - eb || u > db.Max() + eb) return false;
          s = Math.Min(Math.Max(s, da.Min()), da.Max()); u = Math.Min(Math.Max(u, db.Min()), db.Max());
          return true;
        }
        if (Math.Abs(det) < 1e-300) return false;
        s -= (OnUtil.ON_CrossProduct(f, b) * N) / det;
        u -= (OnUtil.ON_CrossProduct(a, f) * N) / det;
      }
      return false;
    }
  }
}
