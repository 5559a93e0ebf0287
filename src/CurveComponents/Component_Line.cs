/*
 * Builds a straight segment between two input points. Grasshopper sets up inputs A and B and
 * output L through the two Register methods, then calls SolveInstance for each data match.
 * SolveInstance reads both points, leaves the output empty when either is missing or invalid, and
 * otherwise emits an OnLine from A to B.
 */
using System;
using RMA.OpenNURBS;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

namespace CurveComponents
{
  /// <summary>
  /// Gets end-point data and creates a line component.
  /// </summary>
  public class Component_Line : GH_Component
  {
    public Component_Line()
      : base("Line", "Ln",
      "Create a line between two points.",
      "Curve", "Primitive")
    {
    }
    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.Register_PointParam("Point A", "A", "Line start point", false);
      pManager.Register_PointParam("Point B", "B", "Line end point", false);
    }
    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.Register_LineParam("Line", "L", "Line segment");
    }
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      GH_Point pA = null;
      GH_Point pB = null;
      // A false return means there is no usable item at this index, so this instance yields
      // nothing rather than a partial line.
      if (!DA.GetData<GH_Point>(0, out pA)) { return; }
      if (!DA.GetData<GH_Point>(1, out pB)) { return; }

      if (!pA.IsValid) { return; }
      if (!pB.IsValid) { return; }

      DA.SetData(0, new OnLine(pA.Point, pB.Point));
    }
    public override Guid ComponentGuid
    {
      get { return new Guid("{4C4E56EB-2F04-43f9-95A3-CC46A14F495A}"); }
    }
    protected override System.Drawing.Bitmap Internal_Icon_24x24
    {
      get { return Properties.Resources.Custom_24x24_LineAB; }
    }
  }
}
