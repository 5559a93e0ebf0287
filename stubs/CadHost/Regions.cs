// Stand-in for the CAD host: point containment in BReps, curve/BRep
// intersection and projection of curves onto BReps.
using System;
using RMA.OpenNURBS;

namespace RMA.Rhino
{
  public static partial class RhUtil
  {
    public static bool RhinoCurveBrepIntersect(IOnCurve curve, IOnBrep brep, double tolerance, out OnCurve[] overlap_curves, out On3dPointArray intersection_points)
    { throw new NotImplementedException(); }

    public static bool RhinoIsPointInBrep(IOnBrep brep, On3dPoint point, double tolerance, bool strictly_inside)
    { throw new NotImplementedException(); }

    public static bool RhinoProjectCurvesToBreps(IOnBrep[] breps, IOnCurve[] curves, On3dVector direction, out OnCurve[] output, out Arrayint curve_indices, out Arrayint brep_indices, double tolerance)
    { throw new NotImplementedException(); }
  }
}
