/*
 * Splits a curve at every crossing with any of several BReps and outputs the pieces together with
 * the crossing points. It uses the same helper chain as the single-BRep split. Invalid BReps are
 * reported as errors and left out, while the remaining BReps are still used.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

using RMA.OpenNURBS;
using RMA.Rhino;

namespace CurveComponents
{
  public class Component_SplitCurveMultipleBReps : GH_Component
  {
    public Component_SplitCurveMultipleBReps()
      : base("Split with BReps", "Split", "Split a curve with multiple BReps.", "Intersect", "Region")
    {
    }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.Register_CurveParam("Curve", "C", "Curve to trim", false);
      pManager.Register_BRepParam("BRep", "B", "BRep to trim against", true);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.Register_CurveParam("Curve", "C", "Split curves");
      pManager.Register_PointParam("Points", "P", "Split points");
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      GH_Curve curve = null;
      var breps = new List<GH_Brep>();

      if (!DA.GetData(0, out curve)) return;
      if (!DA.GetDataList(1, breps)) return;

      if (!curve.IsValid) return;

      List<IOnBrep> trimBreps = new List<IOnBrep>();
      foreach (GH_Brep brep in breps)
      {
        if (brep.IsValid)
        {
          trimBreps.Add(brep.BRep);
        }
        else
        {
          // Only reports the error; the loop continues, so one bad BRep does not stop the split by
          // the others.
          AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Brep is invalid and cannot be used in a splitting operation.");
        }
      }

      IOnCurve trimCurve = curve.Curve;

      // Points from different BReps are concatenated, and a repeated point gives a repeated
      // parameter, which ShatterCurve skips.
      List<On3dPoint> intersectionPoints  = Component_ShatterCurve.IntersectCurveBreps(trimCurve, trimBreps);
      if (intersectionPoints == null || intersectionPoints.Count == 0)
      {
        // Without crossings the whole curve is passed through as a single piece, and the points
        // output stays empty.
        DA.SetData(0, trimCurve);
        return;
      }
      DA.SetDataList(1, intersectionPoints);

      // Must precede ProjectPoints because it may re-parameterize a closed curve.
      trimCurve = Component_ShatterCurve.AdjustIntersectionSeam(trimCurve, intersectionPoints);

      List<double> ts = Component_ShatterCurve.ProjectPoints(trimCurve, intersectionPoints);
      // If every projection fails, the solve ends here after the points have already been output.
      if (ts == null || ts.Count == 0) return;

      List<OnNurbsCurve> segments = Component_ShatterCurve.ShatterCurve(trimCurve, ts);
      if (segments == null || segments.Count == 0) return;

      DA.SetDataList(0, segments);
    }

    public override Guid ComponentGuid { get { return new Guid("{5B742537-9BCB-4F06-9613-866DA5BF845E}"); } }

    protected override System.Drawing.Bitmap Internal_Icon_24x24 { get { return Properties.Resources.Custom_24x24_SplitCurveMultipleBRep; } }
  }
}
