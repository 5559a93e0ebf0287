using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using RMA.OpenNURBS;
using RMA.Rhino;

namespace CurveComponents
{
  /// <summary>
  /// Represents a Grasshopper Component that solves the intersection between a plane and a curve.
  /// This component is registered as a mathematical calculation component,
  /// and it can handle standard rhino curve objects.
  /// </summary>
  public class Component_CurvePlaneIntersection : GH_Component
  {
    /// <summary>
    /// Initializes a new instance of the Component_CurvePlaneIntersection class.
    /// </summary>
    public Component_CurvePlaneIntersection()
      : base("Curve | Plane", "PCX", "Solve intersection events for a curve and a plane.", "Intersect", "Mathematical") { }

    #region Registration

    /// <summary>
    /// Registers all the input parameters for this component.
    /// </summary>
    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.Register_CurveParam("Curve", "C", "Base curve", false);
      pManager.Register_PlaneParam("Plane", "P", "Intersection plane", false);
    }

    /// <summary>
    /// Registers all the output parameters for this component.
    /// </summary>
    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.Register_PointParam("Points", "P", "Intersection events");
      pManager.Register_DoubleParam("Params C", "t", "Parameters {t} on curve");
      pManager.Register_PointParam("Params P", "uv", "Parameters {uv} on plane");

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
      GH_Curve C = null;
      GH_Plane P = null;
      if (!DA.GetData(0, out C)) return;
      if (!DA.GetData(1, out P)) return;
      if (!C.IsValid) return;
      if (!P.IsValid) return;

      // The infinite plane is turned into a finite plane surface that covers the curve's bounding
      // box, because surface intersection needs a bounded surface.
      OnPlaneSurface pSrf = Param_Plane.PlaneThroughBox(P, C.Boundingbox);
      if (pSrf == null)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Section plane could not be constructed");
        return;
      }

      ArrayOnX_EVENT events = new ArrayOnX_EVENT();
      int rc = C.Curve.IntersectSurface(pSrf, ref events, RhUtil.RhinoApp().ActiveDoc().AbsoluteTolerance());
      // When there are no events, all three outputs stay empty.
      if (rc > 0)
      {
        List<GH_Point> points = new List<GH_Point>();
        List<GH_Number> paramsC = new List<GH_Number>();
        List<GH_Point> paramsP = new List<GH_Point>();

        for (int i = 0; i < rc; i++)
        {
          // u and v are reused for the overlap end, where ClosestPointTo sets them again before
          // they are read.
          double u = 0;
          double v = 0;
          P.ClosestPointTo(events[i].get_m_pointB(0), ref u, ref v);

          paramsC.Add(new GH_Number(events[i].get_m_a(0)));
          points.Add(new GH_Point(events[i].get_m_pointA(0)));
          // The uv pair is packed into a point with z = 0 so it can go through a point output.
          paramsP.Add(new GH_Point(new On3dPoint(u, v, 0.0)));

          // An overlap adds its end entry to all three lists, which keeps them index-aligned.
          if (events[i].IsOverlapEvent())
          {
            P.ClosestPointTo(events[i].get_m_pointB(1), ref u, ref v);

            paramsC.Add(new GH_Number(events[i].get_m_a(1)));
            points.Add(new GH_Point(events[i].get_m_pointA(1)));
            paramsP.Add(new GH_Point(new On3dPoint(u, v, 0.0)));
          }
        }

        DA.SetDataList(0, points);
        DA.SetDataList(1, paramsC);
        DA.SetDataList(2, paramsP);
      }
    }

    #region Internals

    /// <summary>
    /// Gets the unique ID for this component. Do not change!
    /// </summary>
    public override Guid ComponentGuid
    {
      // Saved definitions find this component by this ID.
      get { return new Guid("{B7C12ED1-B09A-4e15-996F-3FA9F3F16B1C}"); }
    }

    /// <summary>
    /// Gets the icon for this component.
    /// </summary>
    protected override System.Drawing.Bitmap Internal_Icon_24x24
    {
      get { return Properties.Resources.Custom_24x24_CurvePlaneIntersection; }
    }

    #endregion
  }
}
