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
  /// Represents a Grasshopper Component that solves the intersection between two curves.
  /// This component is registered as a physical calculation component,
  /// and it can handle standard rhino curve objects.
  /// </summary>
  public class Component_CurveIntersection : GH_Component
  {
    /// <summary>
    /// Initializes a new instance of the Component_CurveIntersection class.
    /// </summary>
    public Component_CurveIntersection()
      : base("Curve | Curve", "CCX", "Solve intersection events for two curves.", "Intersect", "Physical") { }

    #region Registration

    /// <summary>
    /// Registers all the input parameters for this component.
    /// </summary>
    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.Register_CurveParam("Curve A", "A", "First curve", false);
      pManager.Register_CurveParam("Curve B", "B", "Second curve", false);
    }

    /// <summary>
    /// Registers all the output parameters for this component.
    /// </summary>
    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.Register_PointParam("Points", "P", "Intersection events");
      pManager.Register_DoubleParam("Params A", "tA", "Parameters on first curve");
      pManager.Register_DoubleParam("Params B", "tB", "Parameters on second curve");
    }

    #endregion

    /// <summary>
    /// This is the method that actually does the work.
    /// </summary>
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      GH_Curve A = null;
      GH_Curve B = null;
      if (!DA.GetData(0, out A)) return;
      if (!DA.GetData(1, out B)) return;
      if (!A.IsValid) return;
      if (!B.IsValid) return;

      // Each event holds up to two points per curve; index 0 is the start, and index 1 is used
      // only when the event is an overlap.
      ArrayOnX_EVENT events = new ArrayOnX_EVENT();
      // The return value is the number of events, and the loop below reads exactly that many
      // entries.
      int rc = A.Curve.IntersectCurve(B.Curve, ref events, RhUtil.RhinoApp().ActiveDoc().AbsoluteTolerance());
      // With no events the outputs are never set, so they stay empty for this solution.
      if (rc > 0)
      {
        List<GH_Point> points = new List<GH_Point>();
        List<GH_Number> paramsA = new List<GH_Number>();
        List<GH_Number> paramsB = new List<GH_Number>();

        for (int i = 0; i < rc; i++)
        {
          On3dPoint pA = events[i].get_m_pointA(0);
          On3dPoint pB = events[i].get_m_pointB(0);
          // The event point on A and the one on B can differ by up to the tolerance, so the output
          // is their midpoint. For example, (0,0,0) and (0,0,0.002) give (0,0,0.001).
          On3dPoint mid = pA + ((pB - pA) * 0.5);
          points.Add(new GH_Point(mid));
          paramsA.Add(new GH_Number(events[i].get_m_a(0)));
          paramsB.Add(new GH_Number(events[i].get_m_b(0)));

          // An overlap adds a second point, so the three output lists can be longer than rc. They
          // stay index-aligned because every branch adds to all three lists.
          if (events[i].IsOverlapEvent())
          {
            pA = events[i].get_m_pointA(1);
            pB = events[i].get_m_pointB(1);
            mid = pA + ((pB - pA) * 0.5);
            points.Add(new GH_Point(mid));
            paramsA.Add(new GH_Number(events[i].get_m_a(1)));
            paramsB.Add(new GH_Number(events[i].get_m_b(1)));
          }
        }

        // The outputs are written once, as whole lists, after the loop so that every event reaches
        // them.
        DA.SetDataList(0, points);
        DA.SetDataList(1, paramsA);
        DA.SetDataList(2, paramsB);
      }
    }

    #region Internals

    /// <summary>
    /// Gets the unique ID for this component. Do not change!
    /// </summary>
    public override Guid ComponentGuid
    {
      // Saved definitions find this component by this ID.
      get { return new Guid("{84627490-0FB2-4498-8138-AD134EE4CB36}"); }
    }

    /// <summary>
    /// Gets the icon for this component.
    /// </summary>
    protected override System.Drawing.Bitmap Internal_Icon_24x24
    {
      get { return Properties.Resources.Custom_24x24_CurveCurveIntersection; }
    }

    #endregion
  }
}
