/*
 * Evaluates a curve at parameter t for its point, curvature vector and osculating circle. The
 * point and curvature vector are set once both inputs load. The third output depends on the
 * curvature length: below tolerance, a straight line along the tangent takes the place of the
 * circle; otherwise a circle is built through the point and tangent to the curve there.
 */
using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Data;
using RMA.OpenNURBS;

namespace AnalysisComponents
{
  public class Component_CurveCurvature:GH_Component
  {
    public Component_CurveCurvature()
      : base("Curvature", "Curvature", "Evaluate the curvature of a curve at a specified parameter.", "Curve", "Analysis")
    { }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.Register_CurveParam("Curve", "C", "Base curve", false);
      pManager.Register_DoubleParam("Parameter", "t", "Parameter for curvature evaluation", false);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.Register_PointParam("Point", "P", "Point on curve at {t}");
      pManager.Register_VectorParam("Curvature", "K", "Curvature vector at {t}");
      pManager.Register_CurveParam("Curvature", "C", "Curvature circle at {t}");
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      GH_Curve ghc = null;
      if (!DA.GetData(0, out ghc)) { return; }
      if (!ghc.LoadGeometry()) { return; }

      GH_Number t = null;
      if (!DA.GetData(1, out t)) { return; }
      if (!t.IsValid) { return; }

      double val = t.Value;
      On3dPoint pt = ghc.Curve.PointAt(val);
      On3dVector tangent = ghc.Curve.TangentAt(val);
      On3dVector curvature = ghc.Curve.CurvatureAt(val);
      
      double len = curvature.Length();
       DA.SetData(0, pt);
       DA.SetData(1, curvature);
      
      if (len < OnUtil.On_SQRT_EPSILON)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, string.Format("Curvature is infinite at: {0}", val));
        OnLine l = new OnLine(pt - tangent * 100.0, pt + tangent * 100.0);
        DA.SetData(2, l);
        return;
      }
      
      // curvature / |K|^2 has length 1/|K|, which is the radius, and points toward the centre. For
      // |K| = 0.5 the radius is 2, so pt + normal * 2 lies 4 away, opposite pt on the circle.
      On3dVector normal = curvature / (len * len);
      OnCircle circ = new OnCircle();
      // If the circle cannot be built an error is added, but the circle is still written to the
      // output.
      if (!circ.Create(pt, tangent, pt + normal * 2.0))
       AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Error occured during curvature calculation"); 
      
      DA.SetData(2, circ);
    }

    public override Guid ComponentGuid
    {
      get { return new Guid("{AAA665BD-FD6E-4ccb-8D2C-C5B33072125D}"); }
    }

    protected override System.Drawing.Bitmap Internal_Icon_24x24
    {
      get { return CurveComponents.Properties.Resources.Custom_24x24_CurveCurvature; }
    }
  }
}
