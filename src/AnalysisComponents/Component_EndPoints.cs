/*
 * Reads one curve and outputs the points at the start and the end of its domain. For a closed
 * curve the two points coincide.
 */
using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Data;

namespace AnalysisComponents
{
  public class Component_EndPoints:GH_Component
  {
    public Component_EndPoints()
      : base("End Points", "End", "Extract the end points of a curve.", "Curve", "Analysis")
    { }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.Register_CurveParam("Curve", "C", "Base curve", false);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.Register_PointParam("Start", "S", "Curve start point");
      pManager.Register_PointParam("End", "E", "Curve end point");
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      GH_Curve ghc = null;
      if (!DA.GetData(0, out ghc)) { return; }
      // Stop with no output for an empty item or when the geometry cannot be loaded, so no point
      // is set for a bad curve.
      if (null == ghc) { return; }
      if (!ghc.LoadGeometry()) { return; }

      // Start and end follow the curve's direction, so reversing the curve swaps the two outputs.
      DA.SetData(0, ghc.Curve.PointAtStart());
      DA.SetData(1, ghc.Curve.PointAtEnd());
    }

    /// <summary>
    /// The GUID identifies the component in saved definitions and must not change.
    /// </summary>
    public override Guid ComponentGuid
    {
      get { return new Guid("{11BBD48B-BB0A-4f1b-8167-FA297590390D}"); }
    }

    protected override System.Drawing.Bitmap Internal_Icon_24x24
    {
      get { return CurveComponents.Properties.Resources.Custom_24x24_CurveEnds; }
    }
  }
}
