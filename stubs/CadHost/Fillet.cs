// Stand-in for the CAD host: fillet points between two curves, and merging curves end to end.
using System;
using RMA.OpenNURBS;

namespace RMA.Rhino
{
  public static partial class RhUtil
  {
    /// <summary>
    /// The parameters on A and B, near the seeds, where an arc of the radius touches both curves,
    /// and the plane of that arc.
    /// </summary>
    public static bool RhinoGetFilletPoints(IOnCurve curve0, IOnCurve curve1, double radius, double t0_seed, double t1_seed, ref double t0, ref double t1, ref OnPlane plane)
    { throw new NotImplementedException(); }

    /// <summary>Joins the curves whose ends meet within the tolerance, reversing where needed.</summary>
    public static bool RhinoMergeCurves(OnCurve[] curves, ref OnCurve[] output, double tolerance, bool preserve_direction)
    { throw new NotImplementedException(); }
  }
}
