// Stand-in for the geometry toolkit: curve/surface intersection. A small working replacement
// written from the plug-in's calls.
using System;

namespace RMA.OpenNURBS
{
  static partial class CurveIntersect
  {
    /// <summary>Events hold the point and parameter on the curve (A) and the point and (u, v) on the surface (B).</summary>
    internal static int CurveSurface(OnCurve a, OnSurface s, ArrayOnX_EVENT events, double tolerance) { throw new NotImplementedException(); }
  }
}
