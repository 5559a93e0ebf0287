/*
 * Extracts the control points and weights of a curve by converting it to its NURBS form. Each
 * control vertex is read as a homogeneous 4D point. Dividing x, y and z by w gives the Euclidean
 * position, and w itself is output as the weight. Both lists are built in vertex order, so index i
 * of the points matches index i of the weights.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Data;
using RMA.OpenNURBS;

namespace AnalysisComponents
{
  public class Component_ControlPoints:GH_Component
  {
    public Component_ControlPoints()
      : base("Control Points", "CP", "Extract the nurbs control points of a curve.", "Curve", "Analysis")
    { }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.Register_CurveParam("Curve", "C", "Base curve", false);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.Register_PointParam("Points", "P", "Control points of the Nurbs-form.");
      pManager.Register_DoubleParam("Weights", "W", "Weights of control points.");
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      GH_Curve ghc = null;
      if (!DA.GetData(0, out ghc)) { return; }
      // An empty item stops here; a referenced curve is loaded before its geometry is read.
      if (null == ghc) { return; }
      if (!ghc.LoadGeometry()) { return; }
      if (!ghc.IsValid) { return; }

      // Conversion can return null, which is reported as an error instead of reading vertices.
      OnNurbsCurve nurbs = ghc.Curve.NurbsCurve();
      if (null == nurbs)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Curve could not be converted to Nurbs curve");
        return;
      }

      List<GH_Point> points = new List<GH_Point>(nurbs.m_cv_count);
      List<GH_Number> weights = new List<GH_Number>(nurbs.m_cv_count);
      // For example, a vertex stored as (2, 4, 6, 2) yields the point (1, 2, 3) with weight 2.
      for (int i = 0; i < nurbs.m_cv_count; i++)
      {
        On4dPoint P4 = new On4dPoint();
        nurbs.GetCV(i, ref P4);
        double w = 1.0 / P4.w; // The weights are int the w coordinate, but we want to project them back into plane.
        points.Add(new GH_Point(P4.x * w, P4.y * w, P4.z * w));
        weights.Add(new GH_Number(P4.w));
      }

      DA.SetDataList(0, points);
      DA.SetDataList(1, weights);
    }

    public override Guid ComponentGuid
    {
      get { return new Guid("{D7DF7658-E02D-4a48-A345-2195A68DB4EF}"); }
    }

    protected override System.Drawing.Bitmap Internal_Icon_24x24
    {
      get { return CurveComponents.Properties.Resources.Custom_24x24_CurveCVs; }
    }
  }
}
