/*
 * Returns the parameter domain of a curve as an interval. The component is marked hidden, so it
 * stays off the panels, and its fixed GUID keeps it tied to existing definitions.
 */
using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Data;

namespace AnalysisComponents
{
  public class Component_CurveDomain_OBSOLETE:GH_Component
  {
    public Component_CurveDomain_OBSOLETE()
      : base("Curve Domain", "Dom", "Retrieve the domain of a curve. This component is obsolete.", "Curve", "Analysis")
    { }

    public override GH_Exposure Exposure
    {
      get { return GH_Exposure.hidden; }
    }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.Register_CurveParam("Curve", "C", "Base curve", false);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.Register_IntervalParam("Domain", "D", "Curve domain");
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      GH_Curve ghc = null;
      if (!DA.GetData(0, out ghc)) { return; }
      // An empty item or a curve that fails to load stops the solve with no domain set.
      if (null == ghc) { return; }
      if (!ghc.LoadGeometry()) { return; }

      DA.SetData(0, ghc.Curve.Domain());
    }

    public override Guid ComponentGuid
    {
      get { return new Guid("{15AC45A8-B190-420a-BD66-E78ED6BCFAA4}"); }
    }

    /// <summary>
    /// No icon is supplied for this hidden component.
    /// </summary>
    protected override System.Drawing.Bitmap Internal_Icon_24x24
    {
      get { return null; }
    }
  }
}
