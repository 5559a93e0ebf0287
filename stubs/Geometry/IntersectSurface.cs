// Stand-in for the geometry toolkit: curve/surface intersection. A small working replacement
// written from the plug-in's calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace RMA.OpenNURBS
{
  static partial class CurveIntersect
  {
    /// <summary>Events hold the point and parameter on the curve (A) and the point and (u, v) on the surface (B).</summary>
    internal static int CurveSurface(OnCurve a, OnSurface s, ArrayOnX_EVENT events, double tolerance)
    {
      OnPlaneSurface ps = s as OnPlaneSurface;
      if (a == null || ps == null || !a.IsValid()) return 0;
      double tol = Math.Max(tolerance, 1e-10);
      Func<double, bool> on = t => { On3dPoint p = a.PointAt(t); return ps.m_plane.DistanceTo(p) <= tol && Margin(ps, p) >= -tol; };
      List<OnX_EVENT> found = new List<OnX_EVENT>();
      // Overlaps: runs of two or more samples that lie on the face, their ends refined.
      List<double> ts = a.SamplesOver(a.Domain().Min(), a.Domain().Max());
      bool[] o = ts.Select(on).ToArray();
      for (int i = 0, j; i < ts.Count; i = j + 1)
      {
        for (j = i; o[i] && j + 1 < ts.Count && o[j + 1]; j++) { }
        if (j == i) continue;
        double t0 = i > 0 ? Edge(on, ts[i - 1], ts[i]) : ts[i], t1 = j + 1 < ts.Count ? Edge(on, ts[j + 1], ts[j]) : ts[j];
        found.Add(Event(a, ps, t0, t1, true));
      }
      // Points: crossings and touches of the plane inside the face, outside the overlaps.
      foreach (double t in Roots(a, x => ps.m_plane.SignedDistanceTo(a.PointAt(x)), true, tol))
      {
        On3dPoint p = a.PointAt(t);
        if (Margin(ps, p) < -tol || found.Any(e => e.m_overlap ? t >= e.m_a[0] && t <= e.m_a[1] : e.m_A[0].DistanceTo(p) <= tol)) continue;
        found.Add(Event(a, ps, t, t, false));
      }
      foreach (OnX_EVENT e in found.OrderBy(e => e.m_a[0])) events.Append(e);
      return found.Count;
    }

    static OnX_EVENT Event(OnCurve a, OnPlaneSurface s, double t0, double t1, bool overlap)
    {
      OnX_EVENT e = new OnX_EVENT { m_overlap = overlap };
      double[] t = { t0, t1 };
      for (int k = 0; k < (overlap ? 2 : 1); k++)
      {
        double u, v;
        e.m_a[k] = t[k]; e.m_A[k] = a.PointAt(t[k]);
        s.ClosestPointTo(e.m_A[k], out u, out v);
        e.m_B[k] = s.PointAt(u, v); e.m_b[2 * k] = u; e.m_b[2 * k + 1] = v;
      }
      return e;
    }

    /// <summary>The parameter between out and in where the predicate turns true.</summary>
    static double Edge(Func<double, bool> on, double tout, double tin)
    {
      for (int k = 0; k < 50; k++) { double m = 0.5 * (tout + tin); if (on(m)) tin = m; else tout = m; }
      return tin;
    }

    /// <summary>Distance of the point's projection inside the face rectangle (negative outside).</summary>
    internal static double Margin(OnPlaneSurface s, On3dPoint p) { return Enumerable.Range(0, 4).Min(k => Side(s, p, k)); }

    /// <summary>Distance of the point's projection inside side k of the face rectangle: x min, x max, y min, y max.</summary>
    internal static double Side(OnPlaneSurface s, On3dPoint p, int k)
    {
      double x = 0, y = 0;
      s.m_plane.ClosestPointTo(p, ref x, ref y);
      double v = k < 2 ? x : y;
      return k % 2 == 0 ? v - s.m_extents[k / 2].Min() : s.m_extents[k / 2].Max() - v;
    }

    /// <summary>
    /// Increasing parameters where g is zero at a sample or changes sign between samples; with
    /// touches also where |g| has a local minimum within tol.
    /// </summary>
    internal static List<double> Roots(OnCurve c, Func<double, double> g, bool touches, double tol)
    {
      List<double> ts = c.SamplesOver(c.Domain().Min(), c.Domain().Max()), r = new List<double>();
      double[] f = ts.Select(g).ToArray();
      int n = ts.Count;
      for (int i = 0; i < n; i++)
      {
        if (f[i] == 0.0) { r.Add(ts[i]); continue; }
        if (i + 1 < n && f[i] * f[i + 1] < 0.0)
        {
          double lo = ts[i], hi = ts[i + 1];
          for (int k = 0; k < 60; k++) { double m = 0.5 * (lo + hi); if (g(m) * f[i] > 0.0) lo = m; else hi = m; }
          r.Add(0.5 * (lo + hi));
        }
        else if (touches && (i == 0 || f[i - 1] * f[i] > 0.0 && Math.Abs(f[i]) <= Math.Abs(f[i - 1])) && (i + 1 == n || f[i + 1] * f[i] > 0.0 && Math.Abs(f[i]) <= Math.Abs(f[i + 1])))
        {
          // Golden-section search for the smallest |g| between the neighbours.
          double a = ts[Math.Max(i - 1, 0)], b = ts[Math.Min(i + 1, n - 1)], q = 0.5 * (Math.Sqrt(5.0) - 1.0);
          for (int k = 0; k < 60; k++)
          {
            double c1 = b - q * (b - a), c2 = a + q * (b - a);
            if (Math.Abs(g(c1)) < Math.Abs(g(c2))) b = c2; else a = c1;
          }
          if (Math.Abs(g(0.5 * (a + b))) <= tol) r.Add(0.5 * (a + b));
        }
      }
      return r;
    }
  }
}
