/*
 * Builds a rectangle centred on a plane's origin, optionally with filleted corners, and reports
 * the curve's length. SolveInstance validates the inputs and clamps the radius. It then picks a
 * sharp polyline, a full circle or a rounded polycurve, each built on world XY around the origin,
 * and transforms the result onto the input plane before measuring it.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using RMA.OpenNURBS;
using System;
using System.Linq;

namespace CurveComponents
{
  /// <summary>
  /// Creates a rectangle centered at a plane's origin.
  /// </summary>
  public class Component_Rectangle : GH_Component
  {
    public Component_Rectangle()
      : base("Rectangle", "Rectangle",
      "Create a rectangle on a plane",
      "Curve", "Primitive")
    { }
    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.Register_PlaneParam("Plane", "P", "Rectangle base plane", new OnPlane(OnPlane.World_xy), false);
      pManager.Register_DoubleParam("X Size", "X", "Dimensions of rectangle in plane X direction.", 3.0, false);
      pManager.Register_DoubleParam("Y Size", "Y", "Dimensions of rectangle in plane y direction.", 0.5, false);
      pManager.Register_DoubleParam("Radius", "R", "Rectangle corner fillet radius", 0.0, false);
    }
    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.Register_CurveParam("Rec", "R", "Rectangle");
      pManager.Register_DoubleParam("Length", "L", "Length of rectangle curve");
    }
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      GH_Plane plane = null;
      if (!DA.GetData<GH_Plane>(0, out plane)) { return; }
      double x;
      if (!DA.GetData<double>(1, out x)) { return; }
      double y;
      if (!DA.GetData<double>(2, out y)) { return; }
      double r;
      if (!DA.GetData<double>(3, out r)) { return; }

      if (!plane.IsValid) { return; }
      if (double.IsNaN(x)) { return; }
      if (double.IsNaN(y)) { return; }
      if (double.IsNaN(r)) { return; }

      // Only near-zero sizes are rejected here; a negative size passes, makes min negative, and so
      // forces the sharp rectangle below.
      if (Math.Abs(x) < OnUtil.On_ZERO_TOLERANCE || Math.Abs(y) < OnUtil.On_ZERO_TOLERANCE)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Rectangle diagonal cannot be zero length.");
        return;
      }

      double min = Math.Min(x, y);
      // The radius cannot exceed half the shorter side; for example, X=3, Y=0.5 and R=0.4 clamp R
      // to 0.25.
      r = Math.Min(r, 0.5 * min);

      OnCurve curve = null;
      if (r <= 0.0)
      {
        curve = Rectangle(x, y);
      }
      else if (x == y && r == 0.5 * x)
      {
        // A square whose radius reaches half its side has no straight edges left, so a circle of
        // that radius stands in for it.
        curve = new OnArcCurve(new OnCircle(OnPlane.World_xy, r));
      }
      else
      {
        curve = RoundedRectangle(x, y, r);
      }

      if (curve == null)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Rectangle construction failed.");
        return;
      }

      // ChangeBasis between the input plane and World XY carries the curve, built around the world
      // origin, onto the plane.
      OnXform xform = new OnXform();
      xform.ChangeBasis(plane, OnPlane.World_xy);
      curve.Transform(xform);
      double l = 0.0;
      curve.GetLength(ref l);
      DA.SetData(0, curve);
      DA.SetData(1, l);
    }

    private OnCurve Rectangle(double x, double y)
    {
      // Five vertices, with the last repeating the first, make a closed counter-clockwise outline
      // of x by y centred on the origin.
      OnPolyline poly = new OnPolyline();
      poly.Append(-0.5 * x, -0.5 * y, 0.0);
      poly.Append(0.5 * x, -0.5 * y, 0.0);
      poly.Append(0.5 * x, 0.5 * y, 0.0);
      poly.Append(-0.5 * x, 0.5 * y, 0.0);
      poly.Append(-0.5 * x, -0.5 * y, 0.0);
      return new OnPolylineCurve(poly);
    }

    private OnCurve RoundedRectangle(double x, double y, double r)
    {
      // The sizes are halved here, and the eight points mark where each straight edge meets a
      // corner arc, walking counter-clockwise from the bottom edge.
      x *= 0.5; y *= 0.5;
      double xMinus = -x + r;
      double xPlus = x - r;
      double yMinus = -y + r;
      double yPlus = y - r;

      On3dPoint pA = new On3dPoint(xMinus, -y, 0.0);
      On3dPoint pB = new On3dPoint(xPlus, -y, 0.0);
      On3dPoint pC = new On3dPoint(x, yMinus, 0.0);
      On3dPoint pD = new On3dPoint(x, yPlus, 0.0);
      On3dPoint pE = new On3dPoint(xPlus, y, 0.0);
      On3dPoint pF = new On3dPoint(xMinus, y, 0.0);
      On3dPoint pG = new On3dPoint(-x, yPlus, 0.0);
      On3dPoint pH = new On3dPoint(-x, yMinus, 0.0);

      OnPolyCurve rr = new OnPolyCurve();

      // Bottom
      if (xMinus != xPlus)
      {
        // A straight edge is skipped when r equals half that side, since both of its ends
        // coincide; for example, X=3, Y=0.5 and R=0.25 leave no left or right edge, which gives a
        // stadium shape.
        rr.AppendAndMatch(new OnLineCurve(pA, pB));
      }
      OnArc arcB = new OnArc();
      // Each corner arc starts at the end of the previous edge, leaves along that edge's direction
      // and ends at the next edge's start, so the outline stays tangent-continuous.
      arcB.Create(pB, new On3dVector(1.0, 0.0, 0.0), pC);
      rr.AppendAndMatch(new OnArcCurve(arcB));

      // Right
      if (yMinus != yPlus)
      {
        rr.AppendAndMatch(new OnLineCurve(pC, pD));
      }
      OnArc arcD = new OnArc();
      arcD.Create(pD, new On3dVector(0.0, 1.0, 0.0), pE);
      rr.AppendAndMatch(new OnArcCurve(arcD));

      // Top
      if (xMinus != xPlus)
      {
        rr.AppendAndMatch(new OnLineCurve(pE, pF));
      }
      OnArc arcF = new OnArc();
      arcF.Create(pF, new On3dVector(-1.0, 0.0, 0.0), pG);
      rr.AppendAndMatch(new OnArcCurve(arcF));

      // Left
      if (yMinus != yPlus)
      {
        rr.AppendAndMatch(new OnLineCurve(pG, pH));
      }
      OnArc arcH = new OnArc();
      arcH.Create(pH, new On3dVector(0.0, -1.0, 0.0), pA);
      rr.AppendAndMatch(new OnArcCurve(arcH));
      return rr;
    }

    public override Guid ComponentGuid
    {
      get { return new Guid("{0CA0A214-396C-44ea-B22F-D3A1757C32D6}"); }
    }

    protected override System.Drawing.Bitmap Internal_Icon_24x24
    {
      get { return Properties.Resources.Custom_24x24_Rectangle; }
    }

  }
}
