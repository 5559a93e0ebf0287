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
  /// Represents a Grasshopper Component that solves the intersection between a line and a curve.
  /// This component is registered as a mathematical calculation component,
  /// and it can handle standard rhino curve objects.
  /// </summary>
  public class Component_CurveLineIntersection : GH_Component
  {
    /// <summary>
    /// Initializes a new instance of the Component_CurveLineIntersection class.
    /// </summary>
    public Component_CurveLineIntersection()
      : base("Curve | Line", "CLX", "Solve intersection events for a curve and a line.", "Intersect", "Mathematical") { }

    /// <summary>
    /// Registers all the input parameters for this component.
    /// </summary>
    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.Register_CurveParam("Curve", "C", "Curve to intersect", false);
      pManager.Register_LineParam("Line", "L", "Line to intersct with", false);
      // This input is optional and defaults to false, so every event is reported unless it is
      // switched on.
      pManager.Register_BooleanParam("Limit", "Lf", "Limit to first intersection only", false, false);
    }

    /// <summary>
    /// Registers all the output parameters for this component.
    /// </summary>
    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.Register_PointParam("Points", "P", "Intersection events");
      pManager.Register_DoubleParam("Params", "t", "Parameters on curve");
      pManager.Register_IntegerParam("Events", "E", "Number of intersection events");
    }

    /// <summary>
    /// This is the method that actually does the work.
    /// </summary>
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      GH_Curve A = null;
      GH_Line B = null;
      GH_Boolean C = null;
      if (!DA.GetData(0, out A)) return;
      if (!DA.GetData(1, out B)) return;
      if (!DA.GetData(2, out C)) return;
      if (!A.IsValid) return;
      if (!B.IsValid) return;

      // The line is extended to cover the curve's bounding box, so the result treats it as
      // unbounded across the curve's extent.
      IOnBoundingBox box = A.Boundingbox;
      if (box == null)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Curve bounding box could not be calculated");
        return;
      }
      OnLine ray = Param_Line.LineThroughBox(B, box);
      if (ray == null)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Ray could not be cast");
        return;
      }

      ArrayOnX_EVENT events = new ArrayOnX_EVENT();
      // The ray is the first operand, so point A refers to the ray line curve and parameter b to
      // the input curve.
      int rc = new OnLineCurve(ray).IntersectCurve(A.Curve, ref events, DocumentTolerance());

      // When there are no events, only the count output gets a value (0); points and params stay
      // empty.
      if (rc == 0)
      {
        DA.SetData(2, 0);
        return;
      }

      // The first-only option takes events[0] as given and ignores any overlap end that events[0]
      // may have.
      if (C.Value)
      {
        DA.SetData(0, events[0].get_m_pointA(0));
        DA.SetData(1, events[0].get_m_b(0));
        DA.SetData(2, new GH_Integer(1));
      }
      else
      {
        List<GH_Point> points = new List<GH_Point>();
        List<GH_Number> parameters = new List<GH_Number>();
        int count = 0;
        // The count includes both ends of each overlap, so it can exceed rc. For example, 2 events
        // with one overlap give count 3.
        for (int i = 0; i < rc; i++)
        {
          points.Add(new GH_Point(events[i].get_m_pointA(0)));
          parameters.Add(new GH_Number(events[i].get_m_b(0)));
          count++;
          if (events[i].IsOverlapEvent())
          {
            points.Add(new GH_Point(events[i].get_m_pointA(1)));
            parameters.Add(new GH_Number(events[i].get_m_b(1)));
            count++;
          }
        }
        DA.SetDataList(0, points);
        DA.SetDataList(1, parameters);
        DA.SetData(2, count);
      }
    }

    #region Internals

    /// <summary>
    /// Gets the unique ID for this component. Do not change!
    /// </summary>
    public override Guid ComponentGuid
    {
      // Saved definitions find this component by this ID.
      get { return new Guid("{9396BE03-8159-43bf-B3E7-2C86C8D04FC0}"); }
    }

    /// <summary>
    /// Gets the icon for this component.
    /// </summary>
    protected override System.Drawing.Bitmap Internal_Icon_24x24
    {
      get { return Properties.Resources.Custom_24x24_CurveLineIntersection; }
    }

    #endregion
  }
}
