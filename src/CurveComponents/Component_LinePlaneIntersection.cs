using System;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;

using RMA.OpenNURBS;
using RMA.Rhino;

namespace CurveComponents
{
  /// <summary>
  /// Represents a Grasshopper Component that solves the intersection between a plane and a line.
  /// This component is registered as a mathematical calculation component,
  /// and it can handle standard rhino line objects.
  /// </summary>
  public class Component_LinePlaneIntersection : GH_Component
  {
    /// <summary>
    /// Initializes a new instance of the Component_LinePlaneIntersection class.
    /// </summary>
    public Component_LinePlaneIntersection()
      : base("Line | Plane", "PLX", "Solve intersection event for a line and a plane.", "Intersect", "Mathematical") { }

    #region Registration

    /// <summary>
    /// Registers all the input parameters for this component.
    /// </summary>
    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.Register_LineParam("Line", "L", "Base line", false);
      pManager.Register_PlaneParam("Plane", "P", "Intersection plane", false);
    }

    /// <summary>
    /// Registers all the output parameters for this component.
    /// </summary>
    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.Register_PointParam("Point", "P", "Intersection event");
      // The parameter can fall outside 0..1 because the line is treated as infinite. For example,
      // t = 2 lies one line length past the end point.
      pManager.Register_DoubleParam("Param L", "t", "Parameter {t} on infinite line");
      pManager.Register_PointParam("Param P", "uv", "Parameter {uv} on plane");

      // The uv output is hidden from the preview, because its points are plane coordinates and not
      // positions in the model.
      pManager[2].Hidden = true;
    }

    #endregion

    /// <summary>
    /// This is the method that actually does the work.
    /// </summary>
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      GH_Line L = null;
      GH_Plane P = null;
      if (!DA.GetData(0, out L)) return;
      if (!DA.GetData(1, out P)) return;
      if (!L.IsValid) return;
      if (!P.IsValid) return;

      On3dPoint pt;
      double u = 0;
      double v = 0;
      double param = 0;
      // This returns false when no single intersection exists, for example when the line is
      // parallel to the plane. In that case nothing is output.
      if (OnUtil.ON_Intersect(L, P, ref param))
      {
        // The point is taken from the line at the solved parameter, not from the plane.
        pt = L.PointAt(param);
        P.ClosestPointTo(pt, ref u, ref v);
        DA.SetData(0, pt);
        DA.SetData(1, param);
        // The uv pair goes through a point output with z = 0.
        DA.SetData(2, new On3dPoint(u, v, 0.0));
      }
    }

    #region Internals

    /// <summary>
    /// Gets the unique ID for this component. Do not change!
    /// </summary>
    public override Guid ComponentGuid
    {
      // Saved definitions find this component by this ID.
      get { return new Guid("{75D0442C-1AA3-47cf-BD94-457B42C16E9F}"); }
    }

    /// <summary>
    /// Gets the icon for this component.
    /// </summary>
    protected override System.Drawing.Bitmap Internal_Icon_24x24
    {
      get { return Properties.Resources.Custom_24x24_LinePlaneIntersection; }
    }

    #endregion
  }
}
