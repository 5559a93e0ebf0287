/*
 * Cuts a curve into NURBS pieces at given parameters, and holds the static helpers that the split
 * and trim components chain together. The chain intersects the curve with BReps to get points,
 * moves a closed curve's seam onto a cut point, projects the points to parameters, cuts the curve,
 * and classifies each piece by its midpoint against solid BReps. This component skips the
 * intersection steps: it passes user parameters straight to the cutting step after dropping those
 * not strictly inside the domain.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Drawing;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

using RMA.OpenNURBS;
using RMA.Rhino;

namespace CurveComponents
{
  public class Component_ShatterCurve : GH_Component
  {
    public Component_ShatterCurve()
      : base("Shatter", "Shatter", "Shatter a curve into segments.", "Curve", "Division")
    {
    }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.Register_CurveParam("Curve", "C", "Curve to trim", false);
      pManager.Register_DoubleParam("Parameters", "t", "Parameters to split at", true);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.Register_CurveParam("Segments", "S", "Shattered remains");
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      GH_Curve curve = null;
      var parameters = new List<double>();

      if (!DA.GetData(0, out curve)) return;
      if (!DA.GetDataList(1, parameters)) return;

      if (!curve.IsValid) return;
      if (parameters.Count == 0) return;

      double t0 = curve.Curve.Domain().Min();
      double t1 = curve.Curve.Domain().Max();

      // Iterates backwards so RemoveAt does not skip entries. End and out-of-range values would
      // give zero-length pieces, so they are dropped; domain [0,10] with t {0,4,12} keeps only 4.
      for (int i = parameters.Count - 1; i >= 0; i--)
      {
        if (parameters[i] >= t1 || parameters[i] <= t0) parameters.RemoveAt(i);
      }
      

      List<OnNurbsCurve> segments = ShatterCurve(curve.Curve, parameters);
      // Also reached when every parameter was filtered out, because ShatterCurve returns nothing
      // for an empty list.
      if (segments == null || segments.Count == 0)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Curve shattering failed");
        return;
      }

      DA.SetDataList(0, segments);
    }

    public override Guid ComponentGuid { get { return new Guid("{2AD2A4D4-3DE1-42F6-A4B8-F71835F35710}"); } }

    protected override System.Drawing.Bitmap Internal_Icon_24x24 { get { return Properties.Resources.Custom_24x24_ShatterCurve; } }

    /// <summary>
    /// Overlap curves are discarded, and only point intersections become cut points.
    /// </summary>
    public static List<On3dPoint> IntersectCurveBRep(IOnCurve crv, IOnBrep brp)
    {
      OnCurve[] overlaps;
      On3dPointArray intersections;
      RhUtil.RhinoCurveBrepIntersect(crv, brp, GH_Component.DocumentTolerance(), out overlaps, out intersections);

      if (intersections == null) return new List<On3dPoint>();

      List<On3dPoint> pts = new List<On3dPoint>();
      foreach (On3dPoint intersection in intersections)
      {
        pts.Add(intersection);
      }

      return pts;
    }

    public static List<On3dPoint> IntersectCurveBreps(IOnCurve crv, IEnumerable<IOnBrep> breps)
    {
      var pts = new List<On3dPoint>();
      foreach (IOnBrep brp in breps)
      {
        List<On3dPoint> result = IntersectCurveBRep(crv, brp);
        pts.AddRange(result);
      }

      return pts;
    }

    /// <summary>
    /// For a closed curve, moves the seam to the first point's closest parameter. The domain ends
    /// then fall on a cut, so the piece crossing the old seam is not split in two. Returns a
    /// duplicate on success, otherwise the input unchanged.
    /// </summary>
    public static IOnCurve AdjustIntersectionSeam(IOnCurve crv, List<On3dPoint> pts)
    {
      if (crv == null) return crv;
      if (pts == null) return crv;
      if (pts.Count == 0) return crv;

      if (!crv.IsClosed()) return crv;

      On3dPoint start = crv.PointAtStart();
      foreach (On3dPoint pt in pts)
      {
        if (pt.DistanceTo(start) == 0.0) return crv; // No need to do anything
      }

      double t = 0.0;
      crv.GetClosestPoint(pts[0], ref t);

      var crv_new = crv.DuplicateCurve();
      bool rc = crv_new.ChangeClosedCurveSeam(t);
      if (rc) return crv_new;
      return crv;
    }

    /// <summary>
    /// Points whose closest-point search fails are skipped, so the result can be shorter than the
    /// input.
    /// </summary>
    public static List<double> ProjectPoints(IOnCurve crv, List<On3dPoint> pts)
    {
      var ts = new List<double>();
      if (crv == null) return ts;
      if (pts == null) return ts;
      if (pts.Count == 0) return ts;

      double t = 0.0;
      for (int i = 0; i < pts.Count; i++)
      {
        if (crv.GetClosestPoint(pts[i], ref t)) ts.Add(t);
      }
      return ts;
    }

    /// <summary>
    /// Cuts from the domain start to each parameter, then from the last parameter to the domain
    /// end, skipping gaps within zero tolerance and invalid pieces. Domain [0,10] with ts {7,3}
    /// sorts to {3,7} and yields [0,3], [3,7] and [7,10].
    /// </summary>
    public static List<OnNurbsCurve> ShatterCurve(IOnCurve crv, List<double> ts)
    {
      var segments = new List<OnNurbsCurve>();

      if (crv == null) return segments;
      if (ts == null) return segments;
      if (ts.Count == 0) return segments;

      // Sorts the caller's list in place, and only when some pair is out of order.
      for (int i = 0; i < (ts.Count - 1); i++)
      {
        if (ts[i] > ts[i + 1])
        {
          // Sort parameters
          ts.Sort();
          break;
        }
      }

      double t1 = crv.Domain().Max();
      double t0 = crv.Domain().Min();
      double t_next = t0;

      for (int i = 0; i < ts.Count; i++)
      {
        t_next = ts[i];
        if (Math.Abs(t_next - t0) > OnUtil.On_ZERO_TOLERANCE)
        {
          var segment = new OnNurbsCurve();
          crv.NurbsCurve(segment, GH_Component.DocumentTolerance(), new OnInterval(t0, t_next));
          if (segment.IsValid()) segments.Add(segment);
          // A repeated parameter leaves t0 unchanged and adds no piece.
          t0 = t_next;
        }
      }

      if (Math.Abs(t1 - t_next) > 0.0000000001)
      {
        var segment = new OnNurbsCurve();
        crv.NurbsCurve(segment, GH_Component.DocumentTolerance(), new OnInterval(t_next, t1));
        if (segment.IsValid()) segments.Add(segment);
      }
      return segments;
    }

    /// <summary>
    /// A single midpoint test decides the whole piece, and a non-solid BRep always gives false.
    /// </summary>
    public static bool IsSegmentInBrep(IOnCurve crv, IOnBrep brp)
    {
      if (crv == null) return false;
      if (brp == null) return false;
      if (!brp.IsSolid()) return false;

      On3dPoint pt = crv.PointAt(crv.Domain().Mid());
      return RhUtil.RhinoIsPointInBrep(brp, pt, GH_Component.DocumentTolerance(), false);
    }

    public static bool IsSegmentInBrep(IOnCurve crv, List<IOnBrep> brp)
    {
      if (crv == null) return false;
      if (brp == null) return false;

      foreach (IOnBrep brep in brp)
      {
        if (IsSegmentInBrep(crv, brep))return true;
      }

      return false;
    }
  }
}
