// Stand-in for the CAD host: offsets of curves on surfaces.
using System;
using RMA.OpenNURBS;

namespace RMA.Rhino
{
  public static partial class RhUtil
  {
    /// <summary>Offsets a curve lying on the BRep face by the distance, staying on the face.</summary>
    public static IRhinoCommand.result RhinoOffsetCurveOnSrf(IOnCurve curve, IOnBrep brep, int face_index, double distance, double tolerance, out OnCurve[] output)
    { throw new NotImplementedException(); }
  }
}
