/*
 * Finds the two circles of a given radius that touch two coplanar input circles from outside, one
 * on each side of the line joining their centres. SolveInstance checks the input circles and puts
 * circle B's centre on circle A's plane. SolveFilletCircles then builds a frame from A toward B,
 * and SolveFilletCircle solves the triangle of centre distances in it. The component is hidden
 * from the toolbar.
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
  /// Fits tangent circles between two coplanar circles.
  /// </summary>
  public class Component_CircleFit_OBSOLETE : GH_Component
  {
    public Component_CircleFit_OBSOLETE()
      : base("Circle Fit [OBSOLETE]", "CFit", "Create tangent circles", "Curve", "Spline")
    {
    }

    override protected void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.Register_CircleParam("Circle A", "A", "First base circle");
      pManager.Register_CircleParam("Circle B", "B", "Second base circle");
      pManager.Register_DoubleParam("Radius", "R", "Radius of tangent circles");
    }

    override protected void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.Register_CircleParam("Fit A", "A", "First tangent solution");
      pManager.Register_CircleParam("Fit B", "B", "Second tangent solution");
    }
    public override GH_Exposure Exposure
    {
      get { return Grasshopper.Kernel.GH_Exposure.hidden; }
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
        // A zero result from IsParallelTo means the normals are neither parallel nor opposite;
        // this case reuses the co-planar message.
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input circles must be co-planar");
        return;
      }


      //get circlr B onto plane A
      cB = new OnCircle(cA.plane, cA.plane.ClosestPointTo(cB.Center()), cB.radius);


      OnCircle soln_pos;
      OnCircle soln_neg;
      String failure;
      // Both results are set only on success; on failure the solver's reason string is shown and
      // both outputs stay empty.
      if (SolveFilletCircles(cA, cB, r0, out soln_pos, out soln_neg, out failure))
      {
        DA.SetData(0, soln_pos);
        DA.SetData(1, soln_neg);
      }
      else
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failure: " + failure);
      }
    }

    /// <summary>
    /// Returns the cosine of the angle between sides a and b of a triangle whose third side is c,
    /// or NaN when a or b is zero.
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
    public static bool SolveFilletCircle(double Bx, double Ra, double Rb, double Rc, out double Cx, out double Cy, out String failure_reason)
    {
      // Works in a frame with A's centre at the origin and B's centre at (Bx, 0); the fillet
      // centre must lie Ra+Rc from A and Rb+Rc from B. Example: Bx=10, Ra=3, Rb=2, Rc=4 passes
      // every check, and the cosine rule on sides 7, 10 and 6 gives 113/140, about 0.807. That
      // makes Cx about 5.65 and Cy about 4.13, a point 6 from (10, 0).
      Cx = 0; Cy = 0;
      failure_reason = null;
      if (Bx == 0.0)
      {
        failure_reason = "A and B are concentric.";
        return false;
      }
      if (Bx + Rb <= Ra)
      {
        failure_reason = "Circle B is contained in circle A.";
        return false;
      }
      if (Bx - Rb <= -Ra)
      {
        failure_reason = "Circle A is contained in circle B.";
        return false;
      }
      // If the gap between the circles is at least the fillet diameter, no circle of radius Rc can
      // touch both.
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

    public static bool SolveFilletCircles(IOnCircle A, IOnCircle B, double fillet_radius, out OnCircle fillet_pos, out OnCircle fillet_neg, out string failure_reason)
    {
      fillet_pos = null;
      fillet_neg = null;
      double xx, yy;
      if (!SolveFilletCircle(A.Center().DistanceTo(B.Center()), A.radius, B.radius, fillet_radius, out xx, out yy, out failure_reason))
        return false;

      // The frame keeps A's plane origin and normal but turns its x axis toward B's centre, so the
      // solver's (xx, yy) maps straight onto it.
      OnPlane p = new OnPlane(A.plane);
      On3dVector xp = p.origin - B.Center();
      xp.Unitize();
      xp.Reverse();
      On3dVector yp = OnUtil.ON_CrossProduct(xp, p.zaxis);
      p = new OnPlane(p.origin, xp, yp);

      fillet_pos = new OnCircle(p, p.origin + (p.xaxis * xx) + (p.yaxis * yy), fillet_radius);
      fillet_neg = new OnCircle(p, p.origin + (p.xaxis * xx) - (p.yaxis * yy), fillet_radius);

      return true;
    }

    /// <summary>
    /// Gets the unique ID for this component. Do not change this ID after release.
    /// </summary>
    public override Guid ComponentGuid
    {
      get { return new Guid("{0A80E903-E15B-4992-9675-19B2C488E853}"); }
    }
  }
}
