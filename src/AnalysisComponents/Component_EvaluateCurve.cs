/*
 * Evaluates a curve at parameter t for its point and tangent, and measures the arc length from the
 * start of the domain to t. The curve is loaded and validated before the number is read, and a
 * missing or invalid input stops the solve with no output. A t outside the domain only raises a
 * warning, so evaluation still runs for it.
 */
using System;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Data;
using RMA.OpenNURBS;

namespace AnalysisComponents
{
  public class Component_EvaluateCurve:GH_Component
  {
    public Component_EvaluateCurve()
      : base("Evaluate Curve", "Eval", "Evaluate a curve at the specified parameter.", "Curve", "Analysis")
    { }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.Register_CurveParam("Curve", "C", "Base curve", false);
      pManager.Register_DoubleParam("Parameter", "t", "Curve parameter to evaluate", false);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.Register_PointParam("Point", "P", "Point on the curve at {t}");
      pManager.Register_VectorParam("Tangent", "T", "Tangent vector at {t}");
      pManager.Register_DoubleParam("Length", "L", "Length along the curve from the start to {t}");
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      GH_Curve gh_crv = null;
      if (!DA.GetData(0, out gh_crv)) { return; }
      // An empty item stops here; a referenced curve is loaded before its domain is read.
      if (null == gh_crv) { return; }
      if (!gh_crv.LoadGeometry()) { return; }
      if (!gh_crv.IsValid) { return; }

      GH_Number gh_num = null;
      if (!DA.GetData(1, out gh_num)) { return; }
      if (!gh_num.IsValid) { return; }

      double val = gh_num.Value;
      // The 1e-10 margin keeps values that sit on the domain ends, give or take rounding, from
      // triggering the warning.
      if ((val < gh_crv.Curve.Domain().Min() - 1e-10) || (val > gh_crv.Curve.Domain().Max() + 1e-10))
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Parameter is outside the curve domain, results may be unpredictable.");

      double l = 0.0;
      // The length is measured over the sub-interval from the domain start to t, with 1e-8 as the
      // fractional tolerance. For example, domain [0, 10] and t = 4 measures [0, 4].
      OnInterval dom = new OnInterval(gh_crv.Curve.Domain().Min(), val);
      // If the length cannot be computed, NaN is output instead of a partial value, and the point
      // and tangent are still set.
      if (!gh_crv.Curve.GetLength(ref l, 1e-8, dom))
        l = double.NaN;

      DA.SetData(0, gh_crv.Curve.PointAt(val));
      DA.SetData(1, gh_crv.Curve.TangentAt(val));
      DA.SetData(2, l);
    }

    public override Guid ComponentGuid
    {
      get { return new Guid("{FDF09135-FAE5-4e5f-B427-B1F384CA3009}"); }
    }

    protected override System.Drawing.Bitmap Internal_Icon_24x24
    {
      get { return CurveComponents.Properties.Resources.Custom_24x24_CurveEvaluate; }
    }
  }
}
