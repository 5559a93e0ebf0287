/*
 * Builds one arc from a start point, an end point and a tangent direction at the start. The
 * geometry is handed to Component_PolyArc.ARC_SED, and its arc, plane and radius go to the three
 * outputs. Each input is read and then checked for validity in turn, and any missing or invalid
 * input ends the solve with no output set.
 */
using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using RMA.OpenNURBS;
using Grasshopper.Kernel.Types;
using CurveComponents.Properties;

namespace CurveComponents
{
  public class Component_ArcSED : GH_Component
  {
    public Component_ArcSED()
      : base("Arc SED", "Arc", "Create an arc defined by start point, end point and a tangent vector.", "Curve", "Primitive") { }

    override protected void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.Register_PointParam("Start", "S", "Start point of arc");
      pManager.Register_PointParam("End", "E", "End point of arc");
      pManager.Register_VectorParam("Direction", "D", "Direction (tangent) at start");
    }

    override protected void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.Register_ArcParam("Arc", "A", "Resulting arc");
      pManager.Register_PlaneParam("Plane", "P", "Arc plane");
      pManager.Register_DoubleParam("Radius", "R", "Arc radius");
      // Output 1, the arc plane, is hidden so the preview draws only the arc and not the plane.
      pManager.get_Param(1).Hidden = true;
    }

    override protected void SolveInstance(IGH_DataAccess DA)
    {
      GH_Point A = null;
      GH_Point B = null;
      GH_Vector V = null;

      if (!DA.GetData(0, out A)) { return; }
      if (!DA.GetData(1, out B)) { return; }
      if (!DA.GetData(2, out V)) { return; }

      if (!A.IsValid) { return; }
      if (!B.IsValid) { return; }
      if (!V.IsValid) { return; }

      OnArc arc = Component_PolyArc.ARC_SED(A.Point, B.Point, V);
      // A null arc means ARC_SED returned no arc for these inputs; returning here leaves every
      // output empty for this iteration and adds no runtime message.
      if (arc == null) { return; }

      DA.SetData(0, arc);
      DA.SetData(1, arc.plane);
      DA.SetData(2, arc.radius);
    }

    /// <summary>
    /// Gets the unique ID for this component. Do not change this ID after release.
    /// </summary>
    public override Guid ComponentGuid
    {
      get { return new Guid("{9D2583DD-6CF5-497c-8C40-C9A290598396}"); }
    }

    ///<summary>
    /// Provides an Icon for every component that will be visible in the User Interface.
    /// Icons need to be 24x24 pixels.
    ///</summary>
    protected override System.Drawing.Bitmap Internal_Icon_24x24
    { get { return Resources.Custom_24x24_ArcSED; } }

  }
}
