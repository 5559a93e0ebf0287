// Stand-in for the CAD host: offsets of curves on surfaces.
using System;
using System.Collections.Generic;
using RMA.OpenNURBS;

namespace RMA.Rhino
{
  public static partial class RhUtil
  {
    /// <summary>
    /// Offsets a curve lying on the BRep face by the distance, staying on the face: for a plane face
    /// the offset in the face plane, clipped to the face.
    /// </summary>
    public static IRhinoCommand.result RhinoOffsetCurveOnSrf(IOnCurve curve, IOnBrep brep, int face_index, double distance, double tolerance, out OnCurve[] output)
    {
      output = null;
      OnBrepFace[] faces = brep == null ? new OnBrepFace[0] : brep.Faces();
      OnPlaneSurface s = face_index >= 0 && face_index < faces.Length ? faces[face_index].m_srf as OnPlaneSurface : null;
      OnCurve[] offsets;
      if (s == null || curve == null || !RhinoOffsetCurve(curve, s.m_plane.zaxis, s.m_plane.origin, distance, out offsets, tolerance, RhinoApp().ActiveDoc().AngleToleranceRadians(), 1) || offsets == null) return IRhinoCommand.result.failure;
      List<OnCurve> pieces = new List<OnCurve>();
      foreach (OnCurve c in offsets) pieces.AddRange(ClipToFace(c, s, tolerance));
      output = pieces.ToArray();
      return pieces.Count > 0 ? IRhinoCommand.result.success : IRhinoCommand.result.nothing;
    }
  }
}
