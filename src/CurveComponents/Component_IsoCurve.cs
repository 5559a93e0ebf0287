/*
 * Extracts two isocurves from a surface face at the parameter location given by a point, whose x
 * and y are read as surface coordinates and whose z is ignored. The U output calls IsoCurve with
 * direction 0 at the point's y, and the V output uses direction 1 at its x. Each output is set on
 * its own, so one can be produced when the other is null.
 */
using System;
using GH_IO.Serialization;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using RMA.OpenNURBS;

namespace CurveComponents
{
  public class Component_IsoCurve : GH_Component
  {
    /// <summary>
    /// Initializes a new instance of the Component_IsoCurve class.
    /// </summary>
    public Component_IsoCurve()
      : base("Iso Curve", "Iso", "Create {uv} isocurves on a surface.", "Curve", "Spline")
    {
    }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.Register_SurfaceParam("Surface", "S", "Base surface", false);
      pManager.Register_PointParam("UV point", "uv", "{uv} coordinate on surface for isocurve extraction.", false);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.Register_CurveParam("U Isocurve", "U", "Isocurves in {u} direction");
      pManager.Register_CurveParam("V Isocurve", "V", "Isocurves in {v} direction");
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      // Validate the results.
      GH_Surface iSrf = null;
      GH_Point iPnt = null;
      if (!DA.GetData<GH_Surface>(0, out iSrf)) return;
      if (!DA.GetData<GH_Point>(1, out iPnt)) return;
      if (!iSrf.IsValid) return;
      // Both the surface and the point must be valid before any extraction.
      if (!iPnt.IsValid) return;

      // We ignore the z dimension of the point.
      OnCurve uCrv = iSrf.Face.IsoCurve(0, iPnt.Point.y);
      // This call is paired with the one above, which uses direction 0 at y.
      OnCurve vCrv = iSrf.Face.IsoCurve(1, iPnt.Point.x);

      // Check validity and output.
      if (uCrv != null)
      {
        DA.SetData(0, new GH_Curve(uCrv));
      }
      // A null result leaves only this output empty, without a warning.
      if (vCrv != null)
      {
        DA.SetData(1, new GH_Curve(vCrv));
      }
    }

    public override Guid ComponentGuid
    {
      get { return new Guid("{21CA41EE-BC18-4ac8-BA20-713E7EDF541E}"); }
    }

        protected override System.Drawing.Bitmap Internal_Icon_24x24
        {
            get
            {
                return Properties.Resources.Custom_24x24_IsoCurves;
            }
        }
    }
}
