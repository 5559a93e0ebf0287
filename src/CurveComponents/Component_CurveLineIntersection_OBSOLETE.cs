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
  /// Represents a Grasshopper Component that solves the intersection between a line and a curve.
  /// This component is registered as a mathematical calculation component,
  /// and it can handle standard rhino curve objects.
  /// </summary>
  public class Component_CurveLineIntersection_OBSOLETE : GH_Component
  {
    /// <summary>
    /// Initializes a new instance of the Component_CurveLineIntersection_OBSOLETE class.
    /// </summary>
    public Component_CurveLineIntersection_OBSOLETE()
      : base("Curve | Line [OBSOLETE]", "CLX", "Solve intersection events for a curve and a line.", "Intersect", "Mathematical") { }

    /// <summary>
    /// Gets this component's display exposure level.
    /// This component is hidden in the user interface.
    /// </summary>
    public override GH_Exposure Exposure
    {
      // The component is hidden from the toolbar, but it stays registered so that existing
      // definitions that use it still load.
      get { return GH_Exposure.hidden; }
    }

    /// <summary>
    /// Registers all the input parameters for this component.
    /// </summary>
    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.Register_CurveParam("Curve", "C", "Curve to intersect", false);
      pManager.Register_LineParam("Line", "L", "Line to intersct with", false);
    }

    /// <summary>
    /// Registers all the output parameters for this component.
    /// </summary>
    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.Register_PointParam("Points", "P", "Intersection events");
      pManager.Register_DoubleParam("Params", "t", "Parameters on curve");
    }

    /// <summary>
    /// This is the method that actually does the work.
    /// </summary>
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      GH_Curve C = null;
      GH_Line L = null;
      if (!DA.GetData(0, out C)) return;
      if (!DA.GetData(1, out L)) return;
      if (!C.IsValid) return;
      if (!L.IsValid) return;

      // The line input is stretched to span the curve's bounding box, so that intersections beyond
      // the line's own ends are still found.
      IOnBoundingBox box = C.Boundingbox;
      if (box == null)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Curve bounding box could not be calculated");
        return;
      }
      // This returns null when no segment through the box can be built, for example when the line
      // misses the box.
      OnLine ray = Param_Line.LineThroughBox(L, box);
      if (ray == null)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Ray could not be cast");
        return;
      }

      ArrayOnX_EVENT events = new ArrayOnX_EVENT();
      OnLineCurve lc = new OnLineCurve(ray);
      // The curve is the first operand here, so the event's "a" parameters lie on the curve, not
      // on the ray.
      int rc = C.Curve.IntersectCurve(lc, ref events, RhUtil.RhinoApp().ActiveDoc().AbsoluteTolerance());
      if (rc > 0)
      {
        for (int i = 0; i < rc; i++)
        {
          On3dPoint A = events[i].get_m_pointA(0);
          On3dPoint B = events[i].get_m_pointB(0);
          On3dPoint mid = A + ((B - A) * 0.5);
          // The outputs use SetData inside a loop rather than SetDataList, so each call writes to
          // the same single-item slot.
          DA.SetData(0, mid);
          DA.SetData(1, events[i].get_m_a(0));
          // Overlap events put their end point through the same single-item outputs.
          if (events[i].IsOverlapEvent())
          {
            A = events[i].get_m_pointA(1);
            B = events[i].get_m_pointB(1);
            mid = A + ((B - A) * 0.5);
            DA.SetData(0, mid);
            DA.SetData(1, events[i].get_m_a(1));
          }
        }
      }
    }

    #region Internals

    /// <summary>
    /// Gets the unique ID for this component. Do not change!
    /// </summary>
    public override Guid ComponentGuid
    {
      // Saved definitions find this component by this ID.
      get { return new Guid("{DDAEA1A9-D6BD-4a18-AC11-8A4993954A03}"); }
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
