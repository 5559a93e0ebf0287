/*
 * Projects a sample point onto a curve and returns the nearest curve point, its parameter and the
 * distance between them. The point is loaded before the curve, and if either cannot be read the
 * solve stops with no output. The parameter found by the projection is evaluated back into a
 * point, and that point also feeds the distance.
 */
using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Data;
using RMA.OpenNURBS;

namespace AnalysisComponents
{
  public class Component_CurveClosestPoint:GH_Component
  {
    public Component_CurveClosestPoint()
      : base("Curve CP", "Crv CP", "Find the closest point on a curve.", "Curve", "Analysis")
    { }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.Register_PointParam("Point", "P", "Sample point", false);
      pManager.Register_CurveParam("Curve", "C", "Base curve", false);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.Register_PointParam("Point", "P", "Closest point on curve");
      pManager.Register_DoubleParam("Parameter", "t", "Parameter of closest point");
      pManager.Register_DoubleParam("Distance", "D", "Distance between sample point and curve");
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      GH_Point pt = null;
      if (!DA.GetData(0, out pt)) { return; }
      if (!pt.LoadGeometry()) { return; }

      GH_Curve ghc = null;
      if (!DA.GetData(1, out ghc)) { return; }
      if (!ghc.LoadGeometry()) { return; }

      // closest starts as NaN and only has meaning once GetClosestPoint returns true. On failure
      // an error is raised and nothing is set.
      double closest = double.NaN;
      if (!ghc.Curve.GetClosestPoint(pt.Point, ref closest))
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Curve projection failed.");
        return;
      }
      On3dPoint p1 = ghc.Curve.PointAt(closest);
      DA.SetData(0, p1);
      DA.SetData(1, closest);
      // Distance is measured from the sample to the evaluated curve point, so it is zero when the
      // sample lies on the curve.
      DA.SetData(2, pt.Point.DistanceTo(p1));
    }

    public override Guid ComponentGuid
    {
      get { return new Guid("{2DC44B22-B1DD-460a-A704-6462D6E91096}"); }
    }

    protected override System.Drawing.Bitmap Internal_Icon_24x24
    {
      get { return CurveComponents.Properties.Resources.Custom_24x24_CurveClosestPoint; }
    }

  }
}
