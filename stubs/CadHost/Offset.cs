// Stand-in for the CAD host: planar curve offsets with corner styles.
using System;
using RMA.OpenNURBS;

namespace RMA.Rhino
{
  public static partial class RhUtil
  {
    /// <summary>
    /// Offsets the curve in the plane through origin with the given normal. Corner styles: 0 none,
    /// 1 sharp, 2 round, 3 smooth, 4 chamfer.
    /// </summary>
    public static bool RhinoOffsetCurve(IOnCurve curve, On3dVector normal, On3dPoint origin, double distance, out OnCurve[] output, double tolerance, double angle_tolerance, int corner_style)
    { throw new NotImplementedException(); }
  }
}
