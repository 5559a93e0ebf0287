/*
 * Joins the input vertices, in order, into a polyline and can close it. SolveInstance reads the
 * Closed flag and the point list and skips null points. It warns and stops when fewer than two
 * points remain, and appends the first vertex again when closing is requested on a polyline that
 * is not already closed.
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
  /// Gets vertex data and creates a polyline curve.
  /// </summary>
  public class Component_Polyline : GH_Component
  {
    public Component_Polyline()
      : base("Poly Line", "PLine",
      "Create a polyline connecting a number of points.",
      "Curve", "Spline")
    {
    }
    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.Register_PointParam("Vertices", "V", "Polyline vertex points", true);
      pManager.Register_BooleanParam("Closed", "C", "Close polyline", false, false);
    }
    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.Register_CurveParam("Polyline", "Pl", "Resulting polyline");
    }
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      GH_Boolean ghClosed = null;
      // A missing Closed flag means no output at all, because ghClosed is read without a null
      // check below.
      if (!DA.GetData<GH_Boolean>(1, out ghClosed)) { return; }

      List<GH_Point> ghVList = new List<GH_Point>();
      if (!DA.GetDataList<GH_Point>(0, ghVList)) { return; }

      OnPolyline polyline = new OnPolyline();
      foreach (GH_Point nextGHP in ghVList)
      {
        if (nextGHP == null) { continue; }
        polyline.Append(nextGHP.Point);
      }

      if (polyline.Count() < 2)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Insufficient points for a polyline.");
        return;
      }

      // The IsClosed test avoids a duplicate final vertex when the last input point already
      // repeats the first.
      if (ghClosed.Value && !polyline.IsClosed())
      {
        polyline.Append(polyline.First());
      }

      DA.SetData(0, polyline);
    }
    public override Guid ComponentGuid
    {
      get { return new Guid("{71B5B089-500A-4ea6-81C5-2F960441A0E8}"); }
    }
    protected override System.Drawing.Bitmap Internal_Icon_24x24
    {
      get { return Properties.Resources.Custom_24x24_Polyline; }
    }
  }


}
