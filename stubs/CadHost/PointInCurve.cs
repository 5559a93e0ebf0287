// Stand-in for the CAD host: point containment in planar closed curves.
using System;
using RMA.OpenNURBS;

namespace RMA.Rhino
{
  public static partial class RhUtil
  {
    /// <summary>0 outside, 1 inside, 2 on the curve (within the tolerance), after projecting onto the plane.</summary>
    public static int RhinoPointInPlanarClosedCurve(On3dPoint point, IOnCurve curve, IOnPlane plane, double tolerance)
    { throw new NotImplementedException(); }
  }
}
