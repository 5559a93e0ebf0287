using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using RMA.OpenNURBS;
using Grasshopper.Kernel.Types;
using CurveComponents.Properties;

namespace CurveComponents
{
  /// <summary>
  /// Grasshopper component that builds one arc from a base plane, a radius and an angle interval,
  /// and also reports the arc length.
  /// </summary>
  public class Component_Arc : GH_Component
  {
    public Component_Arc()
      : base("Arc", "Arc", "Create an arc defined by base plane, radius and angle interval.", "Curve", "Primitive")
    {
    }

    override protected void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.Register_PlaneParam("Plane", "P", "Base plane of arc", new OnPlane(OnPlane.World_xy));
      pManager.Register_DoubleParam("Radius", "R", "Radius of arc", 1.0);
      // The default interval of 0 to pi gives a half circle in the plane's x-y directions.
      pManager.Register_IntervalParam("Angle", "A", "Angle interval in radians", new OnInterval(0.0, Math.PI));
    }

    override protected void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.Register_ArcParam("Arc", "A", "Resulting arc");
      pManager.Register_DoubleParam("Length", "L", "Arc length");
    }

    override protected void SolveInstance(IGH_DataAccess DA)
    {
      GH_Plane plane = null;
      GH_Number radius = null;
      GH_Interval interval = null;

      // Each input must be read and valid before the arc is built; any missing or invalid input
      // ends the solve with no output.
      if (!DA.GetData(0, out plane)) { return; }
      if (!DA.GetData(1, out radius)) { return; }
      if (!DA.GetData(2, out interval)) { return; }

      if (!plane.IsValid) { return; }
      if (!radius.IsValid) { return; }
      if (!interval.IsValid) { return; }

      GH_Arc arc = new GH_Arc(plane, radius.Value, interval);

      DA.SetData(0, arc);
      // Length follows from radius times the angle span, so the default radius 1 over 0..pi gives
      // about 3.1416.
      DA.SetData(1, arc.Length());
    }

    /// <summary>
    /// Gets the unique ID for this component. Do not change this ID after release.
    /// </summary>
    public override Guid ComponentGuid
    {
      get { return new Guid("{BB59BFFC-F54C-4682-9778-F6C3FE74FCE3}"); }
    }

    ///<summary>
    /// Provides an Icon for every component that will be visible in the User Interface.
    /// Icons need to be 24x24 pixels.
    ///</summary>
    protected override System.Drawing.Bitmap Internal_Icon_24x24
    { get { return Resources.Custom_24x24_Arc; } }

  }
}
