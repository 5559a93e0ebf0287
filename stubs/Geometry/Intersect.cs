// Stand-in for the geometry toolkit: intersection events and the curve/curve, self and
// curve/surface intersections. A small working replacement written from the plug-in's calls.
using System;
using System.Collections.Generic;

namespace RMA.OpenNURBS
{
  /// <summary>
  /// One intersection: a point and a parameter on each side; the second pair is set only for an
  /// overlap, where the two pairs are the overlap's ends.
  /// </summary>
  public class OnX_EVENT
  {
    public bool m_overlap;
    public On3dPoint[] m_A = new On3dPoint[2], m_B = new On3dPoint[2];
    public double[] m_a = new double[2], m_b = new double[4];
    public On3dPoint get_m_pointA(int i) { return m_A[i]; }
    public On3dPoint get_m_pointB(int i) { return m_B[i]; }
    public double get_m_a(int i) { return m_a[i]; }
    public double get_m_b(int i) { return m_b[i]; }
    public bool IsOverlapEvent() { return m_overlap; }
  }

  public class ArrayOnX_EVENT
  {
    List<OnX_EVENT> m_a = new List<OnX_EVENT>();
    public int Count() { return m_a.Count; }
    public OnX_EVENT this[int i] { get { return m_a[i]; } }
    public void Append(OnX_EVENT e) { m_a.Add(e); }
  }

  /// <summary>
  /// Intersections by sampling: pieces of the two curves whose boxes come within the tolerance
  /// seed a Gauss-Newton search for the closest pair of points; pairs within the tolerance are
  /// events. Where the curves run along each other the event becomes an overlap.
  /// </summary>
  static partial class CurveIntersect
  {
    internal static int CurveCurve(OnCurve a, OnCurve b, ArrayOnX_EVENT events, double tolerance)
    {
      List<OnX_EVENT> list = new List<OnX_EVENT>();
      foreach (double[] h in Seeds(a, b, tolerance, false))
      {
        if (list.Exists(e => Covers(e, a.PointAt(h[0]), h[0], tolerance))) continue;
        OnX_EVENT x = Event(a, b, h[0], h[1]);
        double lo, hi;
        if (Overlap(a, b, h[0], h[1], tolerance, out lo, out hi))
        {
          x = Event(a, b, lo, Near(b, a.PointAt(lo)));
          OnX_EVENT y = Event(a, b, hi, Near(b, a.PointAt(hi)));
          x.m_overlap = true; x.m_a[1] = hi; x.m_b[1] = y.m_b[0]; x.m_A[1] = y.m_A[0]; x.m_B[1] = y.m_B[0];
        }
        list.Add(x);
      }
      list.RemoveAll(e => !e.m_overlap && list.Exists(o => o.m_overlap && Covers(o, e.m_A[0], e.m_a[0], tolerance)));
      return Add(list, events);
    }

    /// <summary>Crossings of the curve with itself away from equal parameters (and the seam of a closed curve).</summary>
    internal static int Self(OnCurve a, ArrayOnX_EVENT events, double tolerance)
    {
      List<OnX_EVENT> list = new List<OnX_EVENT>();
      foreach (double[] h in Seeds(a, a, tolerance, true))
        if (!list.Exists(e => Covers(e, a.PointAt(h[0]), h[0], tolerance))) list.Add(Event(a, a, h[0], h[1]));
      return Add(list, events);
    }

    static int Add(List<OnX_EVENT> list, ArrayOnX_EVENT events)
    {
      list.Sort((x, y) => x.m_a[0].CompareTo(y.m_a[0]));
      foreach (OnX_EVENT e in list) events.Append(e);
      return list.Count;
    }

    static OnX_EVENT Event(OnCurve a, OnCurve b, double s, double t)
    {
      OnX_EVENT e = new OnX_EVENT();
      e.m_a[0] = s; e.m_b[0] = t; e.m_A[0] = a.PointAt(s); e.m_B[0] = b.PointAt(t);
      return e;
    }

    /// <summary>True when the point (at s on A) is the event's point or lies on its overlap.</summary>
    static bool Covers(OnX_EVENT e, On3dPoint p, double s, double tol)
    {
      if (p.DistanceTo(e.m_A[0]) <= tol) return true;
      return e.m_overlap && (p.DistanceTo(e.m_A[1]) <= tol || (s >= e.m_a[0] && s <= e.m_a[1]));
    }

    /// <summary>Converged (s, t) pairs within the tolerance, by increasing s.</summary>
    static List<double[]> Seeds(OnCurve a, OnCurve b, double tol, bool self)
    {
      List<double[]> pa = Pieces(a, tol), pb = self ? pa : Pieces(b, tol), hits = new List<double[]>();
      OnInterval d = a.Domain();
      double eps = 1e-7 * d.Length();
      for (int i = 0; i < pa.Count; i++)
        for (int j = self ? i + 2 : 0; j < pb.Count; j++)
        {
          if (self && i == 0 && j == pa.Count - 1 && a.IsClosed()) continue;
          bool touch = true;
          for (int k = 0; k < 3; k++) touch &= pa[i][2 + k] <= pb[j][5 + k] && pb[j][2 + k] <= pa[i][5 + k];
          if (!touch) continue;
          double s = 0.5 * (pa[i][0] + pa[i][1]), t = 0.5 * (pb[j][0] + pb[j][1]);
          if (Closest(a, b, ref s, ref t) > tol) continue;
          if (self)
          {
            if (t < s) { double x = s; s = t; t = x; }
            if (t - s <= eps || (a.IsClosed() && s - d.Min() + d.Max() - t <= eps)) continue;
          }
          hits.Add(new[] { s, t });
        }
      hits.Sort((x, y) => x[0].CompareTo(y[0]));
      return hits;
    }

    /// <summary>The sample pieces of a curve: t0, t1 and a box (min xyz, max xyz) padded by half the tolerance and the piece's bulge.</summary>
    static List<double[]> Pieces(OnCurve c, double tol)
    {
      OnInterval d = c.Domain();
      List<double> ts = c.SamplesOver(d.Min(), d.Max());
      List<double[]> r = new List<double[]>();
      for (int i = 0; i + 1 < ts.Count; i++)
      {
        double t0 = ts[i], t1 = ts[i + 1], pad = 0;
        if (!(t1 > t0)) continue;
        On3dPoint p0 = c.PointAt(t0), p1 = c.PointAt(t1);
        OnBoundingBox box = new OnBoundingBox(new[] { p0, p1 });
        for (int k = 1; k < 4; k++)
        {
          On3dPoint q = c.PointAt(t0 + (t1 - t0) * k / 4);
          box.Set(q, true);
          pad = Math.Max(pad, q.DistanceTo(p0 + (p1 - p0) * (k / 4.0)));
        }
        pad = 0.5 * (pad + tol);
        On3dPoint lo = box.m_min, hi = box.m_max;
        r.Add(new[] { t0, t1, lo.x - pad, lo.y - pad, lo.z - pad, hi.x + pad, hi.y + pad, hi.z + pad });
      }
      return r;
    }

    /// <summary>Gauss-Newton descent from (s, t) to the closest pair of points, kept in the domains; returns their distance.</summary>
    static double Closest(OnCurve a, OnCurve b, ref double s, ref double t)
    {
      OnInterval da = a.Domain(), db = b.Domain();
      double d = a.PointAt(s).DistanceTo(b.PointAt(t));
      for (int k = 0; k < 200 && d > 0; k++)
      {
        On3dPoint p, q; On3dVector p1, p2, q1, q2;
        a.Evaluate(s, false, out p, out p1, out p2);
        b.Evaluate(t, false, out q, out q1, out q2);
        On3dVector r = p - q;
        double aa = p1 * p1, ab = -(p1 * q1), bb = q1 * q1, ga = r * p1, gb = -(r * q1), mu = 1e-12 * (aa + bb);
        double det = (aa + mu) * (bb + mu) - ab * ab;
        double ds = -((bb + mu) * ga - ab * gb) / det, dt = -((aa + mu) * gb - ab * ga) / det;
        bool fs = Pinned(da, s, ds), ft = Pinned(db, t, dt);
        if (fs && ft) break;
        if (fs) { ds = 0; dt = -gb / bb; }
        else if (ft) { dt = 0; ds = -ga / aa; }
        bool moved = false;
        for (double f = 1; f > 1e-3 && !moved; f *= 0.5)
        {
          double ns = Clamp(da, s + f * ds), nt = Clamp(db, t + f * dt), nd = a.PointAt(ns).DistanceTo(b.PointAt(nt));
          if (nd < d) { moved = true; s = ns; t = nt; d = nd; }
        }
        if (!moved) break;
      }
      return d;
    }

    static bool Pinned(OnInterval d, double t, double dt) { return (t <= d.Min() && dt < 0) || (t >= d.Max() && dt > 0); }
    static double Clamp(OnInterval d, double t) { return Math.Max(d.Min(), Math.Min(d.Max(), t)); }

    /// <summary>The parameter of the point of c closest to p.</summary>
    static double Near(OnCurve c, On3dPoint p) { double t = c.Domain().Min(); c.GetClosestPoint(p, ref t); return t; }
    static double Gap(OnCurve c, On3dPoint p) { return c.PointAt(Near(c, p)).DistanceTo(p); }

    /// <summary>
    /// True when A runs along B around the event at (s, t): the stretch [lo, hi] of A within the
    /// tolerance of B is flat (no closer to B at the event than in its middle half), unlike a
    /// crossing or a touch. Exact overlaps end at span breaks or ends of either curve, so each end
    /// moves back onto the nearest such parameter where the curves start to part.
    /// </summary>
    static bool Overlap(OnCurve a, OnCurve b, double s, double t, double tol, out double lo, out double hi)
    {
      lo = hi = s;
      if (a.TangentAt(s).IsParallelTo(b.TangentAt(t), 0.2) == 0) return false;
      lo = Reach(a, b, s, -1, tol); hi = Reach(a, b, s, 1, tol);
      double d0 = Gap(b, a.PointAt(s)), lim = d0 + 1e-3 * tol;
      if (!(hi > lo)) return false;
      for (int k = 0; k < 5; k++) if (Gap(b, a.PointAt(lo + (hi - lo) * (2 + k) / 8)) > d0 + 0.1 * tol) return false;
      List<double> cand = new List<double>(a.SpanBreaks());
      foreach (double x in b.SpanBreaks()) { On3dPoint e = b.PointAt(x); double u = Near(a, e); if (a.PointAt(u).DistanceTo(e) <= tol) cand.Add(u); }
      double l = lo;
      lo = Snap(a, b, cand, lo, hi, lo, lim); hi = Snap(a, b, cand, l, hi, hi, lim);
      return true;
    }

    /// <summary>The candidate in [lo, hi] nearest to end where the curves still touch but part toward end; else end.</summary>
    static double Snap(OnCurve a, OnCurve b, List<double> cand, double lo, double hi, double end, double lim)
    {
      double best = end, bd = double.MaxValue;
      foreach (double u in cand)
        if (u >= lo && u <= hi && Math.Abs(u - end) < bd && Gap(b, a.PointAt(u)) <= lim && Gap(b, a.PointAt(0.5 * (u + end))) > lim)
        { best = u; bd = Math.Abs(u - end); }
      return best;
    }

    /// <summary>How far from s (dir -1 or +1) A stays within the tolerance of B: steps, then bisection.</summary>
    static double Reach(OnCurve a, OnCurve b, double s, int dir, double tol)
    {
      OnInterval d = a.Domain();
      double good = s, bad, h = d.Length() / 64;
      while (true)
      {
        double x = Clamp(d, good + dir * h);
        if (Gap(b, a.PointAt(x)) > tol) { bad = x; break; }
        if (x == good || x == d.Min() || x == d.Max()) return x;
        good = x;
      }
      for (int k = 0; k < 50; k++)
      {
        double m = 0.5 * (good + bad);
        if (Gap(b, a.PointAt(m)) > tol) bad = m; else good = m;
      }
      return good;
    }
  }
}
