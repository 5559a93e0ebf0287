/*
 * Finds two arcs of a given radius that join two coplanar circles, each running from a touch point
 * on circle A to a touch point on circle B. SolveFilletArc locates the fillet circle centre in a
 * frame with A at the origin and B on the x axis. SolveFilletArcs then maps that centre into 3d,
 * finds the touch points and builds each arc through three points. The two results are mirror
 * images across the line of centres.
 */
using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using RMA.OpenNURBS;
using Grasshopper.Kernel.Types;
using CurveComponents.Properties;

namespace CurveComponents
{
  /// <summary>
  /// Fits a tangent arc in 3d space between two coplanar circles.
  /// </summary>
  public class Component_TangentArcs : GH_Component
  {
    public Component_TangentArcs()
      : base("Tangent Arcs", "TArc", "Create tangent arcs between circles", "Curve", "Spline")
    {
    }

    override protected void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.Register_CircleParam("Circle A", "A", "First base circle");
      pManager.Register_CircleParam("Circle B", "B", "Second base circle");
      pManager.Register_DoubleParam("Radius", "R", "Radius of tangent arcs");
    }

    override protected void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.Register_ArcParam("Arc A", "A", "First tangent arc solution");
      pManager.Register_ArcParam("Arc B", "B", "Second tangent arc solution");
    }

    override protected void SolveInstance(IGH_DataAccess DA)
    {
      OnCircle cA = null, cB = null;
      double r0 = 0.0;

      if (!DA.GetData(0, out cA)) { return; }
      if (!DA.GetData(1, out cB)) { return; }
      if (!DA.GetData(2, out r0)) { return; }

      if (!cA.IsValid()) { return; }
      if (!cB.IsValid()) { return; }
      if (double.IsNaN(r0)) { return; }

      //planes must be coincident
      if (cA.plane.DistanceTo(cB.Center()) > 1e-6)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input circles must be co-planar");
        return;
      }

      //planes must be parallel
      if (cA.plane.zaxis.IsParallelTo(cB.plane.zaxis) == 0)
      {
        // A zero result from IsParallelTo means the normals are neither parallel nor opposite.
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input circles must be co-planar");
        return;
      }


      //get circlr B onto plane A
      cB = new OnCircle(cA.plane, cA.plane.ClosestPointTo(cB.Center()), cB.radius);


      OnArc soln_pos;
      OnArc soln_neg;
      String failure;
      // On failure the solver's reason string becomes the error message and both outputs stay
      // empty.
      if (SolveFilletArcs(cA, cB, r0, out soln_pos, out soln_neg, out failure))
      {
        DA.SetData(0, soln_pos);
        DA.SetData(1, soln_neg);
        return;
      }
      else
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failure: " + failure);
      }
      
    }

    /// <summary>
    /// Gives the cosine of the angle between sides a and b opposite side c, or NaN when a or b is
    /// zero; the caller checks for that NaN.
    /// </summary>
    public static double CosineRule(double a, double b, double c)
    {
      double d = 2.0 * a * b;
      if (d == 0.0)
        return double.NaN;
      double n = a * a + b * b - c * c;
      return n / d;
    }

    //finds tangent positions for fillets
    public static bool SolveFilletArc(double Bx, double Ra, double Rb, double Rc, out double Cx, out double Cy, out String failure_reason)
    {
      Cx = 0; Cy = 0;
      failure_reason = null;
      if (Bx == 0.0)
      {
        failure_reason = "A and B are concentric.";
        return false;
      }
      if (Bx + Rb <= Ra)
      {
        failure_reason = "Circle B is contained in Circle A.";
        return false;
      }
      if (Bx - Rb <= -Ra)
      {
        failure_reason = "Circle A is contained in Circle B.";
        return false;
      }
      // A gap between the circles of at least the fillet diameter leaves no circle of radius Rc
      // that can touch both.
      if (Bx - (Ra + Rb) >= 2.0 * Rc)
      {
        failure_reason = "Gap between A and B too large for fillet radius.";
        return false;
      }
      double angle_A = CosineRule(Ra + Rc, Bx, Rb + Rc);
      if (double.IsNaN(angle_A))
      {
        failure_reason = "Invalid denominator in cosine rule.";
        return false;
      }
      double angle = Math.Acos(angle_A);

      Cx = (Ra + Rc) * Math.Cos(angle);
      Cy = (Ra + Rc) * Math.Sin(angle);
      return true;
    }

    public static bool SolveFilletArcs(IOnCircle A, IOnCircle B, double fillet_radius, out OnArc fillet_pos, out OnArc fillet_neg, out string failure_reason)
    {
      fillet_pos = null;
      fillet_neg = null;
      double xx, yy;
      if (!SolveFilletArc(A.Center().DistanceTo(B.Center()), A.radius, B.radius, fillet_radius, out xx, out yy, out failure_reason))
        return false;

      //create a distance vector
      On3dVector v = new On3dPoint(B.Center()) - A.Center();
      On3dVector zv = new On3dVector(A.Normal());
      On3dVector u = OnUtil.ON_CrossProduct(v, zv);
      // x runs from A's centre toward B's and y is x crossed with A's normal, so PointAt(xx, yy)
      // and PointAt(xx, -yy) are the two fillet centres mirrored across the line of centres.
      OnPlane p = new OnPlane(A.Center(), v, u);

      On3dPoint p0 = p.PointAt(xx, yy);
      On3dPoint p1 = p.PointAt(xx, -yy);
      // The closest points on each circle to a fillet centre are where the fillet circle touches
      // that circle, and they become the arc's start and end.
      On3dPoint a0 = A.ClosestPointTo(p0);
      On3dPoint a1 = A.ClosestPointTo(p1);
      On3dPoint b0 = B.ClosestPointTo(p0);
      On3dPoint b1 = B.ClosestPointTo(p1);

      // ac is the midpoint of the two circles' plane origins; stepping one fillet radius from the
      // fillet centre toward it gives a point on the fillet circle, used as the arc's middle
      // point. Example: A at the origin with radius 3, B at (10,0) with radius 2, and radius 4 put
      // p0 near (5.65, 4.13), a0 near (2.42, 1.77), b0 near (8.55, 1.38) and p2 near (5.03, 0.18).
      On3dPoint ac = new On3dPoint(0.5 * (A.plane.origin.x + B.plane.origin.x), 0.5 * (A.plane.origin.y + B.plane.origin.y), 0.5 * (A.plane.origin.z + B.plane.origin.z));
      On3dVector v0 = ac - p0;
      On3dVector v1 = ac - p1;
      v0.Unitize();
      v1.Unitize();
      On3dPoint p2 = p0 + v0 * fillet_radius;
      On3dPoint p3 = p1 + v1 * fillet_radius;
      fillet_pos = new OnArc(a0, p2, b0);
      fillet_neg = new OnArc(a1, p3, b1);

      return true;
    }

    /// <summary>
    /// Gets the unique ID for this component. Do not change this ID after release.
    /// </summary>
    public override Guid ComponentGuid
    {
      get { return new Guid("{F1C0783B-60E9-42a7-8081-925BC755494C}"); }
    }

    ///<summary>
    /// Provides an Icon for every component that will be visible in the User Interface.
    /// Icons need to be 24x24 pixels.
    ///</summary>
    protected override System.Drawing.Bitmap Internal_Icon_24x24
    { get { return Resources.Custom_24x24_CircleTT; } }

  }
}
