/*
 * Splits a curve wherever it crosses one BRep and outputs both the pieces and the crossing points.
 * It chains the helpers of Component_ShatterCurve: intersect, move a closed curve's seam onto the
 * first crossing, project the points to parameters, then cut.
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
  public class Component_SplitCurveBRep : GH_Component
  {
    public Component_SplitCurveBRep()
      : base("Split with BRep", "Split", "Split a curve with a BRep.", "Intersect", "Region")
    {
    }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.Register_CurveParam("Curve", "C", "Curve to split", false);
      pManager.Register_BRepParam("BRep", "B", "BRep to split with", false);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.Register_CurveParam("Curve", "C", "Split curves");
      pManager.Register_PointParam("Points", "P", "Split points");
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      GH_Curve curve = null;
      GH_Brep brep = null;

      if (!DA.GetData(0, out curve)) return;
      if (!DA.GetData(1, out brep)) return;

      if (!curve.IsValid) return;
      if (!brep.IsValid) return;

      IOnCurve trimCurve = curve.Curve;

      List<On3dPoint> intersectionPoints = Component_ShatterCurve.IntersectCurveBRep(trimCurve, brep.BRep);

      // With no crossings the solve ends here, so neither the points nor the unsplit curve are
      // output.
      if (intersectionPoints == null || intersectionPoints.Count == 0) return;
      // Points are output before splitting, so they still appear if a later step ends the solve
      // early.
      DA.SetDataList(1, intersectionPoints);

      // Must run before ProjectPoints, since moving the seam changes the curve's parameterization.
      trimCurve = Component_ShatterCurve.AdjustIntersectionSeam(trimCurve, intersectionPoints);

      List<double> ts = Component_ShatterCurve.ProjectPoints(trimCurve, intersectionPoints);
      if (ts == null || ts.Count == 0) return;

      List<OnNurbsCurve> segments = Component_ShatterCurve.ShatterCurve(trimCurve, ts);

      if (segments == null || segments.Count == 0) return;

      DA.SetDataList(0, segments);
    }

    public override Guid ComponentGuid { get { return new Guid("{4BDC2EB0-24ED-4C90-A27B-A32DB069EAEF}"); } }

    protected override System.Drawing.Bitmap Internal_Icon_24x24 { get { return Properties.Resources.Custom_24x24_SplitCurveBRep; } }
  }
}
