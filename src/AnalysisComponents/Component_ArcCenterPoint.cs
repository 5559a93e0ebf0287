using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Data;
using RMA.OpenNURBS;

namespace AnalysisComponents
{
  /// <summary>
  /// Reports the centre and radius of an arc or circle; an arc gives the values of its underlying
  /// circle.
  /// </summary>
  public class Component_ArcCenterPoint:GH_Component
  {
    public Component_ArcCenterPoint()
      : base("Center", "Cen", "Find the center point and radius of arcs and circles.", "Curve", "Analysis")
    { }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.Register_ArcParam("Arc", "A", "Arc or circle", false);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.Register_PointParam("Center", "C", "Center of arc or circle");
      pManager.Register_DoubleParam("Radius", "R", "Radius of arc or circle");
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      GH_Arc arc = null;
      if (!DA.GetData(0, out arc)) { return; }
      // The arc must be loaded before its geometry is read below.
      if (!arc.LoadGeometry()) { return; }

      // An arc keeps the centre and radius of its full circle, so both are the same for an arc and
      // its circle.
      DA.SetData(0, arc.Center());
      DA.SetData(1, arc.radius);
    }

    public override Guid ComponentGuid
    {
      get { return new Guid("{AFFF17ED-5975-460b-9883-525AE0677088}"); }
    }

    protected override System.Drawing.Bitmap Internal_Icon_24x24
    {
      get { return CurveComponents.Properties.Resources.Custom_24x24_ArcCenter; }
    }
  }
}
