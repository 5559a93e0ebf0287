// Stand-in for the CAD host: fillet points between two curves, and merging curves end to end.
using System;
using RMA.OpenNURBS;

namespace RMA.Rhino
{
  public static partial class RhUtil
  {
    /// <summary>
    /// The parameters on A and B, near the seeds, where an arc of the radius touches both curves,
    /// and the plane of that arc (origin at its centre, x axis toward the point on A). The arc
    /// lies in the plane of the two tangents at the seeds, on the inside of the corner; its centre
    /// is found by Newton's method from the points a straight corner would give. False when the
    /// tangents are parallel or a contact point falls outside its curve (radius too large).
    /// </summary>
    public static bool RhinoGetFilletPoints(IOnCurve curve0, IOnCurve curve1, double radius, double t0_seed, double t1_seed, ref double t0, ref double t1, ref OnPlane plane)
    {
      OnCurve A = curve0 as OnCurve, B = curve1 as OnCurve;
      if (A == null || B == null || !(radius > 0.0)) return false;
      On3dVector Ta = A.TangentAt(t0_seed, true), Tb = B.TangentAt(t1_seed, false);
      On3dVector N = OnUtil.ON_CrossProduct(Ta, Tb);
      if (N.Length() < 1e-8 || !N.Unitize()) return false;
      // A straight corner of angle w between the legs has its contacts radius / tan(w / 2) away.
      double w = Math.Acos(Math.Max(-1.0, Math.Min(1.0, -(Ta * Tb)))), leg = radius / Math.Tan(0.5 * w);
      double s = t0_seed, u = t1_seed;
      A.GetClosestPoint(A.PointAt(t0_seed) - Ta * leg, ref s);
      B.GetClosestPoint(B.PointAt(t1_seed) + Tb * leg, ref u);
      // The centre seen from each curve: the point radius away along N x tangent (the inside).
      Func<OnCurve, double, bool, On3dVector[]> centre = (c, t, left) =>
      {
        On3dVector[] q = Deriv(c, t, left);
        return new[] { q[0] + OnUtil.ON_CrossProduct(N, q[2]) * radius, q[1] + OnUtil.ON_CrossProduct(N, q[3]) * radius };
      };
      if (!SolveCrossing(A, B, N, ref s, ref u, centre)) return false;
      On3dPoint m = P(centre(A, s, true)[0]);
      t0 = s; t1 = u;
      On3dVector x = A.PointAt(s) - m;
      plane = new OnPlane(m, x, OnUtil.ON_CrossProduct(N, x));
      return true;
    }

    /// <summary>Joins the curves whose ends meet within the tolerance, reversing where needed.</summary>
    public static bool RhinoMergeCurves(OnCurve[] curves, ref OnCurve[] output, double tolerance, bool preserve_direction)
    {
      output = CurveJoin.Join(curves, tolerance, preserve_direction);
      return output != null && output.Length > 0;
    }
  }
}
