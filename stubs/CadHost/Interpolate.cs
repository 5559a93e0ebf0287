// Stand-in for the CAD host: interpolation of curves through points, in space and on surfaces.
using System;
using RMA.OpenNURBS;

namespace RMA.Rhino
{
  public static partial class RhUtil
  {
    /// <summary>
    /// A curve through the points with chord-length knots. knot_style 1 gives an open clamped
    /// curve; 3 gives a closed periodic curve (the last point repeating the first closes it).
    /// </summary>
    public static OnNurbsCurve RhinoInterpCurve(int degree, ArrayOn3dPoint points, On3dVector start_tangent, On3dVector end_tangent, int knot_style)
    { throw new NotImplementedException(); }

    /// <summary>A curve through the surface points at the (u, v) given; closed when closed is 1.</summary>
    public static OnCurve RhinoInterpolatePointsOnSurface(OnSurface surface, ArrayOn2dPoint points, int closed, double tolerance, int knot_style)
    { throw new NotImplementedException(); }
  }
}
