/*
 * Evaluates a curve at a fraction of its arc length and returns the point, the tangent and the
 * curve parameter there. Inputs are read in the order curve, length, flag, and a missing or
 * invalid one ends the solve with no output. A length in curve units is first divided by the curve
 * length. The fraction is then snapped into 0..1 within a tolerance and passed to the curve's
 * normalized arc-length lookup, whose parameter drives the point and tangent evaluations.
 */
using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Data;
using RMA.OpenNURBS;

namespace AnalysisComponents
{
  public class Component_ArcLengthPoint:GH_Component
  {
    public Component_ArcLengthPoint()
      : base("Evaluate Length", "Eval", "Evaluate a curve at a certain factor along its length. Length factors can be supplied both in curve units and normalized units. Change the [N] parameter to toggle between the two modes.", "Curve", "Analysis")
    { }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.Register_CurveParam("Curve", "C", "Base curve", false);
      pManager.Register_DoubleParam("Length", "L", "Length factor for curve evaluation", 0.0, false);
      pManager.Register_BooleanParam("Normalized", "N", "If True, the Length factor is normalized (0.0 ~ 1.0)", true, false);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.Register_PointParam("Point", "P", "Point at the specified length");
      pManager.Register_VectorParam("Tangent", "T", "Tangent vector at the specified length");
      pManager.Register_DoubleParam("Parameter", "t", "Curve parameter at the specified length");
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      GH_Curve gh_crv = null;
      if (!DA.GetData(0, out gh_crv)) { return; }
      if (!gh_crv.LoadGeometry()) { return; }

      GH_Number gh_num = null;
      if (!DA.GetData(1, out gh_num)) { return; }
      if (!gh_num.IsValid) { return; }
      double val = gh_num.Value;

      GH_Boolean gh_bool = null;
      if (!DA.GetData(2, out gh_bool)) { return; }
      bool norm = gh_bool.Value;

      // In curve units the input becomes a fraction: a length of 5 on a curve 20 long gives 0.25.
      // A zero-length curve maps any input to 0.
      if(!norm)
      {
        double len = 0.0;
        gh_crv.Curve.GetLength(ref len);
        if (len == 0)
          val = 0;
        else
          val = val / len;
      }

      // Values just outside the range because of rounding snap to the nearest end, so -1e-12
      // becomes 0 and 1.0000000001 becomes 1. Anything further out warns and sets no output.
      if (val < 0.0)
      {
        if (-val < 1e-10)
          val = 0.0;
        else
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Normalized length cannot be smaller than zero.");
          return;
        }
      }
      
      if (val > 1.0)
      {
        if (val - 1.0 < 1e-10)
          val = 1.0;
        else
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Normalized length cannot be larger than one.");
          return;
        }
      }
      
      // t receives the curve parameter whose arc length from the start is the given fraction of
      // the total length.
      double t = 0.0;
      if (!gh_crv.Curve.GetNormalizedArcLengthPoint(val, ref t))
      {
       AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, string.Format("Curve could not be evaluated at: {0:0.00}", val));
       return;
      }
      
      DA.SetData(0, gh_crv.Curve.PointAt(t));
      DA.SetData(1, gh_crv.Curve.TangentAt(t));
      DA.SetData(2, t);
    }

    public override Guid ComponentGuid
    {
      get { return new Guid("{6B021F56-B194-4210-B9A1-6CEF3B7D0848}"); }
    }

    protected override System.Drawing.Bitmap Internal_Icon_24x24
    {
      get { return CurveComponents.Properties.Resources.Custom_24x24_ArcLength; }
    }
  }
}
