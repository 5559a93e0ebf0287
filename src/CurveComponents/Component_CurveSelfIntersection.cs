using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

using RMA.OpenNURBS;
using RMA.Rhino;

namespace CurveComponents
{
  /// <summary>
  /// Represents a Grasshopper Component that solves the self intersections in all curve objects.
  /// This component is registered as a physical calculation component,
  /// and it can handle standard rhino curve objects.
  /// </summary>
  public class Component_CurveSelfIntersection : GH_Component
  {
    /// <summary>
    /// Initializes a new instance of the Component_CurveSelfIntersection class.
    /// </summary>
    public Component_CurveSelfIntersection()
      : base("Curve | Self", "CX", "Solve all self intersection events for a curve.", "Intersect", "Physical") { }

    #region Registration

    /// <summary>
    /// Registers all the input parameters for this component.
    /// </summary>
    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.Register_CurveParam("Curve", "C", "Curve for self-intersections", false);
    }

    /// <summary>
    /// Registers all the output parameters for this component.
    /// </summary>
    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.Register_PointParam("Points", "P", "Intersection events");
      pManager.Register_DoubleParam("Params", "t", "Parameters on curve");
    }

    #endregion

    /// <summary>
    /// This is the method that actually does the work.
    /// </summary>
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      GH_Curve A = null;
      if (!DA.GetData(0, out A)) return;
      if (!A.IsValid) return;

      // For a self intersection, only the A side of each event is read, since both sides lie on
      // the same curve.
      ArrayOnX_EVENT events = new ArrayOnX_EVENT();
      // This uses the document tolerance of the component, whereas the curve–curve component asks
      // the active Rhino document directly.
      int rc = A.Curve.IntersectSelf(ref events, DocumentTolerance());
      if (rc > 0)
      {
        List<GH_Point> points = new List<GH_Point>();
        List<GH_Number> paramsA = new List<GH_Number>();

        for (int i = 0; i < rc; i++)
        {
          On3dPoint pt = events[i].get_m_pointA(0);
          points.Add(new GH_Point(pt));
          paramsA.Add(new GH_Number(events[i].get_m_a(0)));

          // An overlap gives both ends of the overlapping span, so points and params gain two
          // entries for one event. The two lists stay in step.
          if (events[i].IsOverlapEvent())
          {
            pt = events[i].get_m_pointA(1);
            points.Add(new GH_Point(pt));
            paramsA.Add(new GH_Number(events[i].get_m_a(1)));
          }
        }

        DA.SetDataList(0, points);
        DA.SetDataList(1, paramsA);
      }
    }

    #region Internals

    /// <summary>
    /// Gets the unique ID for this component. Do not change!
    /// </summary>
    public override Guid ComponentGuid
    {
      // Saved definitions find this component by this ID.
      get { return new Guid("{0991AC99-6A0B-47a9-B07D-DD510CA57F0F}"); }
    }

    /// <summary>
    /// Gets the icon for this component.
    /// </summary>
    protected override System.Drawing.Bitmap Internal_Icon_24x24
    {
      get { return Properties.Resources.Custom_24x24_CurveSelfIntersection; }
    }

    #endregion
  }
}
