// Stand-in for the CAD host: point containment in planar closed curves.
using System;
using System.Collections.Generic;
using RMA.OpenNURBS;

namespace RMA.Rhino
{
  public static partial class RhUtil
  {
    /// <summary>
    /// 0 outside, 1 inside, 2 on the curve (within the tolerance), after projecting onto the plane.
    /// Works on a polygon in plane coordinates that strays from the curve by a tenth of the
    /// tolerance at most: its distance to the point, then the parity of its crossings with a ray.
    /// </summary>
    public static int RhinoPointInPlanarClosedCurve(On3dPoint point, IOnCurve curve, IOnPlane plane, double tolerance)
    {
      OnCurve c = curve as OnCurve;
      if (c == null || point == null || plane == null) return 0;
      OnPlane pl = new OnPlane(plane);
      double x = 0, y = 0;
      pl.ClosestPointTo(point, ref x, ref y);
      List<double> u = new List<double>(), v = new List<double>(), ts = c.SamplesOver(c.Domain().Min(), c.Domain().Max());
      for (int i = 0; i + 1 < ts.Count; i++)
      {
        On3dPoint p0 = c.PointAt(ts[i]), p1 = c.PointAt(ts[i + 1]);
        double sag = c.PointAt(0.5 * (ts[i] + ts[i + 1])).DistanceTo(p0 + (p1 - p0) * 0.5);
        int n = (int)Math.Max(1, Math.Min(1000, Math.Ceiling(Math.Sqrt(10 * sag / tolerance))));
        for (int k = 0; k < n; k++)
        {
          double a = 0, b = 0;
          pl.ClosestPointTo(c.PointAt(ts[i] + (ts[i + 1] - ts[i]) * k / n), ref a, ref b);
          u.Add(a); v.Add(b);
        }
      }
      u.Add(u[0]); v.Add(v[0]);
      bool inside = false;
      for (int i = 0; i + 1 < u.Count; i++)
      {
        double ex = u[i + 1] - u[i], ey = v[i + 1] - v[i], l2 = ex * ex + ey * ey;
        double f = l2 > 0 ? Math.Max(0, Math.Min(1, ((x - u[i]) * ex + (y - v[i]) * ey) / l2)) : 0;
        double dx = x - u[i] - f * ex, dy = y - v[i] - f * ey;
        if (Math.Sqrt(dx * dx + dy * dy) <= tolerance) return 2;
        if ((v[i] > y) != (v[i + 1] > y) && x < u[i] + (y - v[i]) * ex / ey) inside = !inside;
      }
      return inside ? 1 : 0;
    }
  }
}
