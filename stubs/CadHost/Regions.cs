// Stand-in for the CAD host: point containment in planar closed curves and in BReps, curve/BRep
// intersection and projection of curves onto BReps.
using System;
using RMA.OpenNURBS;

namespace RMA.Rhino
{
  public static partial class RhUtil
  {
    /// <summary>0 outside, 1 inside, 2 on the curve (within the tolerance), after projecting onto the plane.</summary>
    public static int RhinoPointInPlanarClosedCurve(On3dPoint point, IOnCurve curve, IOnPlane plane, double tolerance)
    { throw new NotImplementedException(); }

    public static bool RhinoCurveBrepIntersect(IOnCurve curve, IOnBrep brep, double tolerance, out OnCurve[] overlap_curves, out On3dPointArray intersection_points)
    { throw new NotImplementedException(); }

    public static bool RhinoIsPointInBrep(IOnBrep brep, On3dPoint point, double tolerance, bool strictly_inside)
    { throw new NotImplementedException(); }

    public static bool RhinoProjectCurvesToBreps(IOnBrep[] breps, IOnCurve[] curves, On3dVector direction, out OnCurve[] output, out Arrayint curve_indices, out Arrayint brep_indices, double tolerance)
    { throw new NotImplementedException(); }
  }
}
