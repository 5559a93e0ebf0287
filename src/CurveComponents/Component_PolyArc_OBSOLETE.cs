/*
 * Joins a list of vertices into a tangent-continuous chain of arcs and lines, using the static
 * helpers of Component_PolyArc. SolveInstance drops null points and returns a straight line for
 * exactly two. Otherwise it starts with Curve3Pt through the first three points and adds one
 * Curve_SED segment per remaining vertex, each leaving along the previous segment's end tangent.
 * There is no start tangent or closing option.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using RMA.OpenNURBS;

namespace CurveComponents
{
  /// <summary>
  /// Constructs a polyarc from a number of points.
  /// </summary>
  public class Component_PolyArc_OBSOLETE : GH_Component
  {
    public Component_PolyArc_OBSOLETE()
      : base("Poly Arc", "PArc",
      "Create a polycurve consisting of arc and line segments.",
      "Curve", "Spline")
    {
    }

    /// <summary>
    /// Hidden exposure keeps this component off the toolbar panels.
    /// </summary>
    public override Grasshopper.Kernel.GH_Exposure Exposure
    {
      get
      {
        return Grasshopper.Kernel.GH_Exposure.hidden;
      }
    }
    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.Register_PointParam("Vertices", "V", "Polyarc vertex coordinates", true);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.Register_CurveParam("PolyArc", "Crv", "Resulting polyarc curve");
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      List<GH_Point> ghPoints = new List<GH_Point>();
      if (!DA.GetDataList<GH_Point>(0, ghPoints)) { return; }

      List<On3dPoint> points = new List<On3dPoint>();
      foreach (GH_Point nextGHP in ghPoints)
      {
        if (nextGHP == null) { continue; }
        points.Add(nextGHP.Point);
      }
      if (points.Count < 2)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Insufficient points for a polyarc.");
        return;
      }
      if (points.Count == 2)
      {
        DA.SetData(0, new OnLine(points[0], points[1]));
        return;
      }
      OnPolyCurve polyArc = new OnPolyCurve();
      OnCurve c0 = Component_PolyArc.Curve3Pt(points[0], points[1], points[2]);
      if (c0 == null) { return; }
      polyArc.AppendAndMatch(c0);

      // The loop starts at 3 because the first segment already covers points 0 to 2. A null
      // segment, such as one from two equal consecutive points, ends the solve with no output at
      // all.
      for (int ind = 3; ind < points.Count; ind++)
      {
        c0 = Component_PolyArc.Curve_SED(points[ind - 1], points[ind], c0.TangentAt(c0.Domain().Max()));
        if (c0 == null) { return; }
        polyArc.AppendAndMatch(c0);
      }
      DA.SetData(0, polyArc);
    }
    public override Guid ComponentGuid
    {
      get { return new Guid("{A5E4F966-417E-465d-AFA9-F6607AFEA056}"); }
    }
    protected override System.Drawing.Bitmap Internal_Icon_24x24
    {
      get { return Properties.Resources.Custom_24x24_Polyarc; }
    }
  }
}
