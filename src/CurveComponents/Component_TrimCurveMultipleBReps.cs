/*
 * Cuts a curve at its crossings with several BReps and sorts the pieces into inside and outside,
 * where inside means the piece's midpoint lies in any of the solid BReps. Invalid BReps are
 * reported and skipped. Open but valid BReps still cut the curve but never count as containing a
 * piece.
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
  public class Component_TrimCurveMultipleBReps : GH_Component
  {
    public Component_TrimCurveMultipleBReps()
      : base("Trim with BReps", "Trim", "Trim a curve with multiple BReps.", "Intersect", "Region")
    {
    }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.Register_CurveParam("Curve", "C", "Curve to trim", false);
      pManager.Register_BRepParam("BRep", "B", "BRep to trim against", true);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.Register_CurveParam("Inside", "Ci", "Split curves on the inside of the trimming BReps");
      pManager.Register_CurveParam("Outside", "Co", "Split curves on the outside of the trimming BReps");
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
          // The open BRep stays in the list so it still cuts the curve; only the classification
          // ignores it.
          if (!brep.BRep.IsSolid()) AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Brep is not closed and will be ignored during inside/outside testing.");
        }
        else
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Brep is invalid and cannot be used in a trimming operation.");
        }
      }
      
      IOnCurve trimCurve = curve.Curve;

      // Crossings from all BReps are concatenated, so a point shared by two BReps produces a
      // duplicate parameter that ShatterCurve skips.
      List<On3dPoint> intersectionPoints = Component_ShatterCurve.IntersectCurveBreps(trimCurve, trimBreps);
      if (intersectionPoints  == null || intersectionPoints .Count == 0)
      {
        // With no crossings, the whole curve is inside if its midpoint lies within any solid BRep.
        // If every BRep was invalid, the list is empty, no crossings are found, and the curve goes
        // to Outside.
        if (Component_ShatterCurve.IsSegmentInBrep(trimCurve, trimBreps)) DA.SetData(0, trimCurve);
        else DA.SetData(1, trimCurve);
        return;
      }

      // Runs before ProjectPoints because the parameters must refer to the re-seamed curve.
      trimCurve = Component_ShatterCurve.AdjustIntersectionSeam(trimCurve, intersectionPoints);

      List<double> ts = Component_ShatterCurve.ProjectPoints(trimCurve, intersectionPoints);
      if (ts == null || ts.Count == 0) return;

      List<OnNurbsCurve> segments = Component_ShatterCurve.ShatterCurve(trimCurve, ts);
      if (segments == null || segments.Count == 0) return;

      List<OnNurbsCurve> inside = new List<OnNurbsCurve>();
      List<OnNurbsCurve> outside = new List<OnNurbsCurve>();

      foreach (OnNurbsCurve segment in segments)
      {
        // A piece within two overlapping BReps counts as inside if its midpoint lies in either
        // one.
        if (Component_ShatterCurve.IsSegmentInBrep(segment, trimBreps))
          inside.Add(segment);
        else outside.Add(segment);
      }

      DA.SetDataList(0, inside);
      DA.SetDataList(1, outside);
    }

    public override Guid ComponentGuid { get { return new Guid("{916E7EBC-524C-47CE-8936-E50A09A7B43C}"); } }

    protected override System.Drawing.Bitmap Internal_Icon_24x24 { get { return Properties.Resources.Custom_24x24_TrimCurveMultipleBRep; } }
  }
}
