/*
 * Splits a curve where it crosses any of several region curves and sorts the pieces into those
 * inside and those outside the regions. Plane fitting, intersection and the containment tests come
 * from static helpers on Component_TrimCurveRegion, and the splitting from
 * Component_ShatterCurve.ShatterCurve. The plane, given or fitted to the curve, is used for both
 * the intersections and the containment tests.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

using RMA.OpenNURBS;
using RMA.Rhino;

namespace CurveComponents
{
  public class Component_TrimCurveMultipleRegions : GH_Component
  {
    public Component_TrimCurveMultipleRegions() : base("Trim with Regions", "Trim", "Trim a curve with multiple regions.", "Intersect", "Region") { }

    public override Guid ComponentGuid
    {
      get { return new Guid("{26949C81-9B50-43b7-AC49-3203DEB6EEC7}"); }
    }

    protected override System.Drawing.Bitmap Internal_Icon_24x24
    {
      get { return Properties.Resources.Custom_24x24_TrimCurveMultipleRegions; }
    }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.Register_CurveParam("Curve", "C", "Curve to trim", GH_ParamAccess.item);
      pManager.Register_CurveParam("Regions", "R", "Regions to trim against", GH_ParamAccess.list);
      pManager.Register_PlaneParam("Plane", "P", "Optional solution plane. If omitted the curve best-fit plane is used.", GH_ParamAccess.item);
      // When no plane is given, pln stays null and a plane is fitted to the curve further down.
      pManager[2].Optional = true;
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.Register_CurveParam("Inside", "Ci", "Split curves inside the regions");
      pManager.Register_CurveParam("Outside", "Co", "Split curves outside the regions");
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      GH_Curve crv = null;
      List<GH_Curve> reg = new List<GH_Curve>();
      OnPlane pln = null;

      // Missing input ends the solve with both outputs empty.
      if (!DA.GetData(0, out crv)) return;
      if (!DA.GetDataList(1, reg)) return;
      DA.GetData(2, out pln);

      if (!crv.IsValid) return;
      if (reg.Count == 0) return;
      List<IOnCurve> regions = new List<IOnCurve>();
      // Invalid regions are dropped with an error. Open ones are kept with a warning: they still
      // split the curve, but the containment test skips them.
      foreach (GH_Curve r in reg)
      {
        if (r.IsValid == true)
        {
          regions.Add(r.Curve);
          if (r.Curve.IsClosed() == false) AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Curves should only be trimmed with closed Regions.");
        }
        else
          AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Brep is invalid and cannot be used in a trimming operation.");
      }

      if (pln == null) pln = Component_TrimCurveRegion.FitPlane(crv.Curve);

      List<double> ts = Component_TrimCurveRegion.IntersectCurveRegion(crv.Curve, regions, pln);
      // With no crossings, the whole curve goes to one output, chosen by testing its domain
      // midpoint.
      if (ts == null || ts.Count == 0)
      {
        if (Component_TrimCurveRegion.IsCurveInRegion(crv.Curve, regions, pln))
          DA.SetData(0, crv);
        else
          DA.SetData(1, crv);
        return;
      }

      // Pieces between the intersection parameters; when there are none, both outputs stay empty.
      List<OnNurbsCurve> segments = Component_ShatterCurve.ShatterCurve(crv.Curve, ts);
      if (segments == null) { return; }
      if (segments.Count == 0) { return; }

      //From here on we'll use OnNurbsCurve internally.
      List<OnNurbsCurve> inside = new List<OnNurbsCurve>();
      List<OnNurbsCurve> outside = new List<OnNurbsCurve>();
      foreach (OnNurbsCurve segment in segments)
      {
        // A piece counts as inside when its midpoint lies in any closed region.
        if (Component_TrimCurveRegion.IsCurveInRegion(segment, regions, pln)) { inside.Add(segment); }
        else { outside.Add(segment); }
      }

      DA.SetDataList(0, inside);
      DA.SetDataList(1, outside);
    }
  }
}
