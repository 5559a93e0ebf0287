/*
 * Evaluates a curve at parameter t and outputs the point and tangent there, with no length output.
 * It is hidden from the panels, and its own GUID separates it from the newer component that shares
 * its name and nickname.
 */
using System;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Data;

namespace AnalysisComponents
{
  public class Component_EvaluateCurve_OBSOLETE:GH_Component
  {
    public Component_EvaluateCurve_OBSOLETE()
      : base("Evaluate Curve", "Eval", "Evaluate a curve at the specified parameter.", "Curve", "Analysis")
    { }

    public override GH_Exposure Exposure
    {
      get { return GH_Exposure.hidden; }
    }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.Register_CurveParam("Curve", "C", "Base curve", false);
      pManager.Register_DoubleParam("Parameter", "t", "Curve parameter to evaluate", false);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.Register_PointParam("Point", "P", "Point on the curve at {t}");
      pManager.Register_VectorParam("Tangent", "T", "Tangent vector at {t}");
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      GH_Curve ghc = null;
      if (!DA.GetData(0, out ghc)) { return; }
      // These guards stop the solve on an empty item, an unloadable curve or an invalid number
      // before any evaluation.
      if (null==ghc) { return; }
      if (!ghc.LoadGeometry()) { return; }

      GH_Number t = null;
      if (!DA.GetData(1, out t)) { return; }
      if (!t.IsValid) { return; }

      double val = t.Value;
      // Values beyond the domain by more than 1e-10 only warn. PointAt and TangentAt still run and
      // set both outputs, so t = 12 on domain [0, 10] gives a warning and still produces results.
      if ((val < ghc.Curve.Domain().Min() - 1e-10) || (val > ghc.Curve.Domain().Max() + 1e-10))
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Parameter is outside the curve domain, results may be unpredictable");

      DA.SetData(0, ghc.Curve.PointAt(val));
      DA.SetData(1, ghc.Curve.TangentAt(val));
    }

    public override Guid ComponentGuid
    {
      get { return new Guid("{164D0429-E5F5-4292-AA80-3F88D43CDAC2}"); }
    }

    protected override System.Drawing.Bitmap Internal_Icon_24x24
    {
      get { return CurveComponents.Properties.Resources.Custom_24x24_CurveEvaluate; }
    }
  }
}
