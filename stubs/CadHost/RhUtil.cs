// Stand-in for the CAD host: its application and active document (tolerances only) and the
// entry points of its geometry functions, which the other files of this folder fill in.
using System;
using RMA.OpenNURBS;

namespace RMA.Rhino
{
  /// <summary>The CAD host's command results.</summary>
  public static class IRhinoCommand
  {
    public enum result { success = 0, cancel = 1, nothing = 2, failure = 3 }
  }

  public class CadDocument
  {
    /// <summary>The document's absolute tolerance.</summary>
    public double AbsoluteTolerance() { return 0.01; }
    /// <summary>The document's angle tolerance, one degree.</summary>
    public double AngleToleranceRadians() { return Math.PI / 180.0; }
  }

  public class CadApplication
  {
    static readonly CadDocument s_doc = new CadDocument();
    public CadDocument ActiveDoc() { return s_doc; }
  }

  public static partial class RhUtil
  {
    static readonly CadApplication s_app = new CadApplication();
    public static CadApplication RhinoApp() { return s_app; }

    /// <summary>Least-squares plane through the points (see PlaneFit); 0 on success, -1 without points.</summary>
    public static int RhinoFitPlaneToPoints(ArrayOn3dPoint points, ref OnPlane plane, ref OnBoundingBox box)
    {
      OnPlane fit;
      if (points == null || !PlaneFit.Fit(new System.Collections.Generic.List<On3dPoint>(points), out fit)) return -1;
      if (plane == null) plane = new OnPlane();
      plane.Set(fit);
      box = new OnBoundingBox(points);
      return 0;
    }
  }
}
