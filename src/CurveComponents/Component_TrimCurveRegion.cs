/*
 * Trims a curve with one closed region and sorts the pieces into Inside and Outside. The class
 * also holds static helpers that the multi-region component uses. The helpers project the curves
 * onto a working plane before intersecting them, and decide inside or outside from the midpoint of
 * each curve's domain. When no plane is given, one is fitted to 20 sample points per curve,
 * falling back to world XY.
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
  public class Component_TrimCurveRegion : GH_Component
  {

    public Component_TrimCurveRegion() : base("Trim with Region", "Trim", "Trim a curve with a region.", "Intersect", "Region") { }

    public override Guid ComponentGuid
    {
      get { return new Guid("{3092CAF0-7CF9-4885-BCC0-E635D878832A}"); }
    }

    protected override System.Drawing.Bitmap Internal_Icon_24x24
    {
      get { return Properties.Resources.Custom_24x24_TrimCurveRegion; }
    }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.Register_CurveParam("Curve", "C", "Curve to trim", GH_ParamAccess.item);
      pManager.Register_CurveParam("Region", "R", "Region to trim against", GH_ParamAccess.item);
      pManager.Register_PlaneParam("Plane", "P", "Optional solution plane. If omitted the curve best-fit plane is used.", GH_ParamAccess.item);
      pManager[2].Optional = true;
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.Register_CurveParam("Inside", "Ci", "Split curves inside the region");
      pManager.Register_CurveParam("Outside", "Co", "Split curves outside the region");
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      GH_Curve crv = null;
      GH_Curve reg = null;
      OnPlane pln = null;

      if (!DA.GetData(0, out crv)) return;
      if (!DA.GetData(1, out reg)) return;
      DA.GetData(2, out pln);

      // Invalid inputs produce no output at all.
      if (!crv.IsValid) return;
      if (!reg.IsValid) return;
      // An open region only warns here, but IsCurveInRegion returns false for it, so every piece
      // then lands in Outside.
      if (reg.Curve.IsClosed() == false) AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Curves should only be trimmed with a closed Region.");

      if (pln == null) pln = FitPlane(crv.Curve);

      List<double> ts = IntersectCurveRegion(crv.Curve, reg.Curve, pln);
      // No crossings means the curve lies wholly on one side, so a single midpoint test places all
      // of it.
      if (ts == null || ts.Count == 0)
      {
        if (IsCurveInRegion(crv.Curve, reg.Curve, pln))
          DA.SetData(0, crv);
        else
          DA.SetData(1, crv);
        return;
      }

      List<OnNurbsCurve> segments = Component_ShatterCurve.ShatterCurve(crv.Curve, ts);
      if (segments == null) { return; }
      if (segments.Count == 0) { return; }

      //From here on we'll use OnNurbsCurve internally.
      List<OnNurbsCurve> inside = new List<OnNurbsCurve>();
      List<OnNurbsCurve> outside = new List<OnNurbsCurve>();
      foreach (OnNurbsCurve segment in segments)
      {
        if (IsCurveInRegion(segment, reg.Curve, pln)) { inside.Add(segment); }
        else { outside.Add(segment); }
      }

      DA.SetDataList(0, inside);
      DA.SetDataList(1, outside);
    }

    /// <summary>
    /// A null curve gives the world XY plane.
    /// </summary>
    public static OnPlane FitPlane(IOnCurve crv)
    {
      if (crv == null) return new OnPlane(OnPlane.World_xy);

      On3dPointArray pts = new On3dPointArray();
      AppendCurvePointsToSet(crv, pts);
      return FitPlane(pts);
    }

    /// <summary>
    /// Samples from every curve go into one set, so a single common plane is fitted.
    /// </summary>
    public static OnPlane FitPlane(List<IOnCurve> crv)
    {
      if (crv == null) return new OnPlane(OnPlane.World_xy);
      if (crv.Count == 0) return new OnPlane(OnPlane.World_xy);

      On3dPointArray pts = new On3dPointArray();
      foreach (IOnCurve c in crv)
      { AppendCurvePointsToSet(c, pts); }
      return FitPlane(pts);
    }

    /// <summary>
    /// No points gives world XY. One point gives a plane through that point with the world X and Y
    /// axes. A failed Rhino fit, a negative result, also falls back to world XY.
    /// </summary>
    public static OnPlane FitPlane(On3dPointArray pts)
    {
      if (pts == null) return new OnPlane(OnPlane.World_xy);

      if (pts.Count() == 0) return new OnPlane(OnPlane.World_xy);
      if (pts.Count() == 1) return new OnPlane(pts.First(), new On3dVector(1, 0, 0), new On3dVector(0, 1, 0));

      OnPlane p = new OnPlane();
      OnBoundingBox bbox = new OnBoundingBox();
      if (RhUtil.RhinoFitPlaneToPoints(pts, ref p, ref bbox) < 0) return new OnPlane(OnPlane.World_xy);
      return p;
    }

    /// <summary>
    /// i runs 0, 5, …, 95, giving 20 samples from 0% to 95% of the domain; e.g. domain [0,2] gives
    /// t = 0, 0.1, …, 1.9, and the end point is not sampled.
    /// </summary>
    static void AppendCurvePointsToSet(IOnCurve crv, On3dPointArray pts)
    {
      double t0 = crv.Domain().Min();
      double t1 = crv.Domain().Max();

      for (int i = 0; i < 100; i += 5)
      {
        double t = t0 + (i * 0.01 * (t1 - t0));
        pts.Append(crv.PointAt(t));
      }
    }

    public static bool IsCurveInRegion(IOnCurve crv, IOnCurve reg, IOnPlane pln)
    {
      if (crv == null) return false;
      if (reg == null) return false;
      if (reg.IsClosed() == false) return false;

      // Tests the point at the parameter midpoint, which need not be the midpoint by length. A
      // result of 0 means not inside, and any other result counts as inside.
      On3dPoint pt = crv.PointAt(crv.Domain().Mid());
      int rc = RhUtil.RhinoPointInPlanarClosedCurve(pt, reg, pln, DocumentTolerance());
      return (rc == 0) ? false : true;
    }

    /// <summary>
    /// Open curves in the list are skipped; the first closed region that contains the midpoint
    /// returns true.
    /// </summary>
    public static bool IsCurveInRegion(IOnCurve crv, List<IOnCurve> reg, IOnPlane pln)
    {
      if (crv == null) return false;
      if (reg == null) return false;

      On3dPoint pt = crv.PointAt(crv.Domain().Mid());
      foreach (IOnCurve r in reg)
      {
        if (r.IsClosed())
        {
          int rc = RhUtil.RhinoPointInPlanarClosedCurve(pt, r, pln, DocumentTolerance());
          if (rc != 0) return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Works on projected copies, so the inputs are left unchanged, and crossings that only overlap
    /// when seen along the plane normal are found too. Only the first curve-A parameter of each
    /// event is kept, at half the document tolerance.
    /// </summary>
    public static List<double> IntersectCurveRegion(IOnCurve crv, IOnCurve reg, IOnPlane pln)
    {
      List<double> events = new List<double>();
      if (crv == null) return events;
      if (reg == null) return events;

      OnXform p = new OnXform();
      p.PlanarProjection(pln);

      OnCurve a = crv.DuplicateCurve();
      OnCurve b = reg.DuplicateCurve();
      a.Transform(p);
      b.Transform(p);

      ArrayOnX_EVENT xevents = new ArrayOnX_EVENT();
      int xrc = a.IntersectCurve(b, ref xevents, 0.5 * DocumentTolerance());
      if (xrc == 0) return events; //no interesection

      for (int i = 0; i < xevents.Count(); i++)
      {
        events.Add(xevents[i].get_m_a(0));
      }
      return events;
    }

    /// <summary>
    /// The single projected curve is intersected with each region in turn. Parameters are appended
    /// in region order and are neither sorted nor de-duplicated here.
    /// </summary>
    public static List<double> IntersectCurveRegion(IOnCurve crv, List<IOnCurve> reg, IOnPlane pln)
    {
      List<double> events = new List<double>();
      if (crv == null) return events;
      if (reg == null) return events;
      if (reg.Count == 0) return events;

      OnXform p = new OnXform();
      p.PlanarProjection(pln);

      OnCurve a = crv.DuplicateCurve();
      a.Transform(p);

      foreach (IOnCurve r in reg)
      {
        OnCurve b = r.DuplicateCurve();
        b.Transform(p);

        ArrayOnX_EVENT xevents = new ArrayOnX_EVENT();
        int xrc = a.IntersectCurve(b, ref xevents, 0.5 * DocumentTolerance());
        if (xrc != 0)
        {
          for (int i = 0; i < xevents.Count(); i++)
            events.Add(xevents[i].get_m_a(0));
        }
      }

      return events;
    }
  }
}
