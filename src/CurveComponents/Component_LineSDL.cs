/*
 * Builds a line segment from a start point, a direction vector and a length. SolveInstance reads
 * the three inputs and leaves the output empty if any is missing or invalid. Otherwise it scales
 * the unit direction by the length and adds it to the start point to get the end point.
 */
using System;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using RMA.OpenNURBS;

namespace CurveComponents
{
  /// <summary>
  /// Creates a line from start point, direction and length.
  /// </summary>
  public class Component_LineSDL : GH_Component
  {
    public Component_LineSDL()
      : base("Line SDL", "Line", 
      "Create a line segment defined by start point, tangent and length.}",
      "Curve", "Primitive")
    {
    }
    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.Register_PointParam("Start", "S", "Line start point", false);
      pManager.Register_VectorParam("Direction", "D", "Line tangent (direction)", new On3dVector(0.0, 0.0, 1.0), false);
      pManager.Register_DoubleParam("Length", "L", "Line length", 1.0, false);
    }
    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.Register_LineParam("Line", "L", "Line segment");
    }
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      GH_Point pStart = null;
      GH_Vector vTangent = null;
      GH_Number dLength = null;
      if (!DA.GetData<GH_Point>(0, out pStart)) { return; }
      if (!DA.GetData<GH_Vector>(1, out vTangent)) { return; }
      if (!DA.GetData<GH_Number>(2, out dLength)) { return; }

      if (!pStart.IsValid) { return; }
      if (!vTangent.IsValid) { return; }
      if (!dLength.IsValid) { return; }

      // Only the direction of D matters, because it is unitized first, so the line's length equals
      // the Length input. For example, D=(0,3,4) and L=10 give (0,0.6,0.8), scaled to (0,6,8) past
      // the start. A negative length points the line against D.
      On3dVector vec = new On3dVector(vTangent);
      vec.Unitize();
      vec *= dLength.Value;
      DA.SetData(0, new OnLine(pStart.Point, pStart.Point + vec));
    }
    public override Guid ComponentGuid
    {
      get { return new Guid("{4C619BC9-39FD-4717-82A6-1E07EA237BBE}"); }
    }
    protected override System.Drawing.Bitmap Internal_Icon_24x24
    {
      get { return Properties.Resources.Custom_24x24_LineSDL; }
    }
  }
}
