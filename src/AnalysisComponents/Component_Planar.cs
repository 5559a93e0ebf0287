/*
 * Tests a curve for planarity against the document tolerance and reports a flag, a plane and a
 * deviation. A planar curve returns its own plane with zero deviation. Otherwise the curve is
 * converted to NURBS and sampled, and a best-fit plane through the samples is returned with the
 * largest sample distance as the deviation. If conversion fails, the frame at the domain start
 * takes the place of the plane and the deviation is NaN.
 */
using System;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Data;
using RMA.OpenNURBS;
using RMA.Rhino;

namespace AnalysisComponents
{
  public class Component_Planar:GH_Component
  {
    public Component_Planar()
      : base("Planar", "Planar", "Test a curve for planarity.", "Curve", "Analysis")
    { }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.Register_CurveParam("Curve", "C", "Curve to evaluate", false);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.Register_BooleanParam("Planar", "P", "Planarity of curve");
      pManager.Register_PlaneParam("Plane", "P", "Curve plane");
      pManager.Register_DoubleParam("Deviation", "D", "Deviation from curve plane");
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      GH_Curve ghc = null;
      if (!DA.GetData(0, out ghc)) { return; }
      if (!ghc.IsValid) { return; }

      OnPlane pln = new OnPlane();
      if (ghc.Curve.IsPlanar(pln, DocumentTolerance()))
      {
        DA.SetData(0, true);
        DA.SetData(1, pln);
        DA.SetData(2, 0.0);

        return;
      }

      OnNurbsCurve nurbs = ghc.Curve.NurbsCurve();
      if (null == nurbs)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Curve could not be converted");
        ghc.Curve.FrameAt(ghc.Curve.Domain().Min(), ref pln);
        DA.SetData(0, false);
        DA.SetData(1, pln);
        DA.SetData(2, double.NaN);
        return;
      }

      ArrayOn3dPoint pts = new ArrayOn3dPoint();
      // The step is 0.2% of the domain, so about 500 samples are taken from the domain start, and
      // the loop stops before the domain end.
      double step = 0.002 * nurbs.Domain().Length();
      for (double t = nurbs.Domain().Min(); t < nurbs.Domain().Max(); t += step)
        pts.Append(nurbs.PointAt(t));

      pln = new OnPlane();
      OnBoundingBox box = new OnBoundingBox();
      // The fit writes its plane into pln, replacing the empty plane created just above.
      RhUtil.RhinoFitPlaneToPoints(pts, ref pln, ref box);

      double dev = 0.0;
      // Deviation is the largest distance from any sample to the fitted plane, so samples at
      // distances 0.1, 0.4 and 0.2 give 0.4.
      for (int i = 0; i < pts.Count(); i++)
        dev = Math.Max(dev, pln.DistanceTo(pts[i]));

      DA.SetData(0, false);
      DA.SetData(1, pln);
      DA.SetData(2, dev);
    }

    public override Guid ComponentGuid
    {
      get { return new Guid("{5816EC9C-F170-4c59-AC44-364401FF84CD}"); }
    }

    protected override System.Drawing.Bitmap Internal_Icon_24x24
    {
      get { return CurveComponents.Properties.Resources.Custom_24x24_CurvePlanarity; }
    }
  }
}
