using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using RMA.OpenNURBS;
using Grasshopper.Kernel.Types;
using CurveComponents.Properties;

namespace CurveComponents
{
  /// <summary>
  /// Builds an arc that starts at A, passes through B and ends at C, and outputs its plane and
  /// radius as well.
  /// </summary>
  public class Component_Arc3Pt : GH_Component
  {
    public Component_Arc3Pt()
      : base("Arc 3Pt", "Arc", "Create an arc through three points.", "Curve", "Primitive")
    {
    }

    override protected void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.Register_PointParam("Point A", "A", "Start point of arc");
      pManager.Register_PointParam("Point B", "B", "Point on arc interior");
      pManager.Register_PointParam("Point C", "C", "End point of arc");
    }

    override protected void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.Register_ArcParam("Arc", "A", "Resulting arc");
      pManager.Register_PlaneParam("Plane", "P", "Arc plane");
      pManager.Register_DoubleParam("Radius", "R", "Arc radius");
      // Output 1 is the plane, hidden so that it draws no preview.
      pManager.get_Param(1).Hidden = true;
    }

    override protected void SolveInstance(IGH_DataAccess DA)
    {
      GH_Point pA = null, pB = null, pC = null;

      if (!DA.GetData(0, out pA)) { return; }
      if (!DA.GetData(1, out pB)) { return; }
      if (!DA.GetData(2, out pC)) { return; }

      if (!pA.IsValid) { return; }
      if (!pB.IsValid) { return; }
      if (!pC.IsValid) { return; }

      GH_Arc arc = new GH_Arc();
      // The arc is built by Set on an empty GH_Arc, so the plane and radius read below come from
      // these three points.
      arc.Set(pA.Point, pB.Point, pC.Point);

      DA.SetData(0, arc);
      DA.SetData(1, arc.plane);
      DA.SetData(2, arc.radius);
    }

    /// <summary>
    /// Gets the unique ID for this component. Do not change this ID after release.
    /// </summary>
    public override Guid ComponentGuid
    {
      get { return new Guid("{9FA1B081-B1C7-4a12-A163-0AA8DA9FF6C4}"); }
    }

    ///<summary>
    /// Provides an Icon for every component that will be visible in the User Interface.
    /// Icons need to be 24x24 pixels.
    ///</summary>
    protected override System.Drawing.Bitmap Internal_Icon_24x24
    { get { return Resources.Custom_24x24_Arc3Pt; } }

  }
}
