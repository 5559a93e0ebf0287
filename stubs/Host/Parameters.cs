// Stand-in for the node-editor host: the line and plane parameters, whose helpers stretch a line
// across a bounding box and build a plane surface across one.
using System;
using RMA.OpenNURBS;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Parameters
{
  public class Param_Line : GH_Param<GH_Line>
  {
    public Param_Line(string name, string nickname, string description, GH_ParamAccess access) : base(name, nickname, description, access) { }

    /// <summary>
    /// The part of the unbounded line that crosses the box, grown a little so that points on the
    /// box's edge are inside; null when the line misses the box.
    /// </summary>
    public static OnLine LineThroughBox(OnLine line, IOnBoundingBox box)
    {
      if (line == null || box == null || !box.IsValid()) return null;
      On3dPoint lo = box.Min(), hi = box.Max();
      double pad = 0.01 * lo.DistanceTo(hi) + 1.0;
      double[] a = { lo.x - pad, lo.y - pad, lo.z - pad }, b = { hi.x + pad, hi.y + pad, hi.z + pad };
      On3dVector d = line.to - line.from;
      double[] o = { line.from.x, line.from.y, line.from.z }, v = { d.x, d.y, d.z };
      double t0 = double.NegativeInfinity, t1 = double.PositiveInfinity;
      for (int i = 0; i < 3; i++)
      {
        if (Math.Abs(v[i]) < 1e-300)
        {
          if (o[i] < a[i] || o[i] > b[i]) return null;
          continue;
        }
        double s0 = (a[i] - o[i]) / v[i], s1 = (b[i] - o[i]) / v[i];
        t0 = Math.Max(t0, Math.Min(s0, s1)); t1 = Math.Min(t1, Math.Max(s0, s1));
      }
      if (!(t0 < t1) || double.IsInfinity(t0)) return null;
      return new OnLine(line.PointAt(t0), line.PointAt(t1));
    }
  }

  public class Param_Plane : GH_Param<GH_Plane>
  {
    public Param_Plane(string name, string nickname, string description, GH_ParamAccess access) : base(name, nickname, description, access) { }

    /// <summary>A rectangle on the plane that covers the box's shadow on it, grown a little.</summary>
    public static OnPlaneSurface PlaneThroughBox(OnPlane plane, IOnBoundingBox box)
    {
      if (plane == null || box == null || !box.IsValid()) return null;
      OnBoundingBox bb = new OnBoundingBox(new[] { box.Min(), box.Max() });
      double u0 = double.MaxValue, u1 = double.MinValue, v0 = double.MaxValue, v1 = double.MinValue;
      foreach (On3dPoint c in bb.Corners())
      {
        double u = 0, v = 0;
        plane.ClosestPointTo(c, ref u, ref v);
        u0 = Math.Min(u0, u); u1 = Math.Max(u1, u); v0 = Math.Min(v0, v); v1 = Math.Max(v1, v);
      }
      double pad = 0.01 * box.Min().DistanceTo(box.Max()) + 1.0;
      return new OnPlaneSurface(plane, new OnInterval(u0 - pad, u1 + pad), new OnInterval(v0 - pad, v1 + pad));
    }
  }
}
