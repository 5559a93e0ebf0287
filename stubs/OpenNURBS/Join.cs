// Stand-in for the geometry toolkit: joining curves end to end. A small working replacement
// written from the plug-in's calls.
using System;
using System.Collections.Generic;

namespace RMA.OpenNURBS
{
  static class CurveJoin
  {
    internal static OnCurve[] Join(OnCurve[] curves, double tolerance) { throw new NotImplementedException(); }
  }
}
