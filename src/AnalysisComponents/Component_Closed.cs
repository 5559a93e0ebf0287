/*
 * Reports two flags for one curve, whether it is closed and whether it is periodic, each read
 * straight from the loaded curve.
 */
using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Data;

namespace AnalysisComponents
{
  public class Component_Closed:GH_Component
  {
    public Component_Closed()
      : base("Closed", "Cls", "Test if a curve is closed or periodic.", "Curve", "Analysis")
    { }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.Register_CurveParam("Curve", "C", "Curve to evaluate", false);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.Register_BooleanParam("Closed", "C", "True if curve is closed or periodic");
      pManager.Register_BooleanParam("Periodic", "P", "True if curve is periodic");
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      GH_Curve ghc = null;
      if (!DA.GetData(0, out ghc)) { return; }
      // A curve that cannot be loaded ends the solve before either flag is set, so both outputs
      // stay empty rather than false.
      if (!ghc.LoadGeometry()) { return; }

      DA.SetData(0, ghc.Curve.IsClosed());
      DA.SetData(1, ghc.Curve.IsPeriodic());
    }

    /// <summary>
    /// The GUID identifies this component in saved definitions, so it must stay fixed.
    /// </summary>
    public override Guid ComponentGuid
    {
      get { return new Guid("{323F3245-AF49-4489-8677-7A2C73664077}"); }
    }

    protected override System.Drawing.Bitmap Internal_Icon_24x24
    {
      get { return CurveComponents.Properties.Resources.Custom_24x24_CurveClosed; }
    }
  }
}
