/*
 * Cuts a curve at its crossings with one BRep and sorts the pieces into those inside and those
 * outside it. Each piece is classified by whether its domain midpoint lies in the BRep, which
 * works because the curve is cut at every crossing found.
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
  public class Component_TrimCurveBRep : GH_Component
  {
    public Component_TrimCurveBRep()
      : base("Trim with BRep", "Trim", "Trim a curve with a BRep.", "Intersect", "Region")
    {
    }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.Register_CurveParam("Curve", "C", "Curve to trim", false);
      pManager.Register_BRepParam("BRep", "B", "BRep to trim against", false);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.Register_CurveParam("Inside", "Ci", "Split curves inside the BRep");
      pManager.Register_CurveParam("Outside", "Co", "Split curves outside the BRep");
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      GH_Curve curve = null;
      GH_Brep brep = null;

      if (!DA.GetData(0, out curve)) return;
      if (!DA.GetData(1, out brep)) return;
      
      if (!curve.IsValid) return;
      if (!brep.IsValid) return;

      // This is only a warning and the trim still runs, but IsSegmentInBrep returns false for a
      // non-solid BRep, so every piece ends up in Outside.
      if (!brep.BRep.IsSolid()) 
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Curves should only be trimmed with a closed BRep.");

      IOnCurve trimCurve = curve.Curve;

      List<On3dPoint> intersectionPoints = Component_ShatterCurve.IntersectCurveBRep(trimCurve, brep.BRep);
      if (intersectionPoints == null || intersectionPoints.Count == 0)
      {
        // With no crossings the curve lies entirely on one side, so one midpoint test places the
        // whole curve.
        if (Component_ShatterCurve.IsSegmentInBrep(trimCurve, brep.BRep)) DA.SetData(0, trimCurve);
        else DA.SetData(1, trimCurve);
        return;
      }

      // Must come before ProjectPoints because it may re-parameterize a closed curve. A closed
      // curve crossing the BRep twice then gives two pieces, one inside and one outside, rather
      // than three.
      trimCurve = Component_ShatterCurve.AdjustIntersectionSeam(trimCurve, intersectionPoints);

      List<double> ts = Component_ShatterCurve.ProjectPoints(trimCurve, intersectionPoints);
      if (ts == null || ts.Count == 0) return;

      List<OnNurbsCurve> segments = Component_ShatterCurve.ShatterCurve(trimCurve, ts);
      if (segments == null || segments.Count == 0) return;

      List<OnNurbsCurve> inside = new List<OnNurbsCurve>();
      List<OnNurbsCurve> outside = new List<OnNurbsCurve>();

      foreach (OnNurbsCurve segment in segments)
      {
        // Each piece goes to exactly one of the two lists.
        if (Component_ShatterCurve.IsSegmentInBrep(segment, brep.BRep))
          inside.Add(segment);
        else outside.Add(segment);
      }

      DA.SetDataList(0, inside);
      DA.SetDataList(1, outside);
    }

    public override Guid ComponentGuid { get { return new Guid("{3EBA04BC-00E8-416d-B58F-A3DC8B3E22E2}"); } }

    protected override System.Drawing.Bitmap Internal_Icon_24x24 { get { return Properties.Resources.Custom_24x24_TrimCurveBRep; } }
  }
}
