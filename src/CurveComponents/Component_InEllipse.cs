/*
 * Constructs the Steiner inellipse of a triangle. This is the ellipse that touches each side at
 * its midpoint. The code starts from a fixed equilateral reference triangle, whose inscribed
 * circle plays the role of that ellipse, and carries that circle onto ABC with an affine map. The
 * map is built in three steps: scale, shear, then change of basis. The circle is converted to a
 * NURBS curve first because the non-uniform scale and the shear cannot be kept as a circle.
 */
using System;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

using RMA.OpenNURBS;

namespace CurveComponents
{
    public class Component_InEllipse : GH_Component
    {
        public Component_InEllipse()
            : base("InEllipse", "InEllipse", "Create the inscribed ellipse (Steiner ellipse) of a triangle.",
            "Curve", "Primitive")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.Register_PointParam("Corner A", "A", "First corner of triangle", false);
            pManager.Register_PointParam("Corner B", "B", "Second corner of triangle", false);
            pManager.Register_PointParam("Corner C", "C", "Third corner of triangle", false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_CurveParam("Ellipse", "E", "Resulting ellipse");
            pManager.Register_PlaneParam("Plane", "P", "Ellipse plane");

            pManager[1].Hidden = true;
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            On3dPoint A = null; if (!DA.GetData(0, out A)) return; if (!A.IsValid()) return;
            On3dPoint B = null; if (!DA.GetData(1, out B)) return; if (!B.IsValid()) return;
            On3dPoint C = null; if (!DA.GetData(2, out C)) return; if (!C.IsValid()) return;

            #region Input details
            // Line AB serves as the triangle's base. The plane through A, B and C provides the
            // frame that the final transform maps into.
            OnLine line0 = new OnLine(A, B);
            OnPlane plane = new OnPlane(A, B, C);

            // The angle is 60 deg (pi/3 rad) wihch is the fixed angle for a triangle. Because of symmetry, the whole
            // problem is in 30-60-90 deg right triangles, which naturally needs the tangent of 30 deg.
            double dim_x = line0.Length();
            // dim_x is the base length, dim_y is the height of C above line AB, and dim_z is how
            // far the foot of C's height lies from the base midpoint.
            double dim_y = line0.DistanceTo(C);

            double dim_z = 0;
            // ClosestPointTo returns C's parameter t along AB, where 0 is at A and 1 is at B.
            // Shifting by 0.5 and multiplying by the length gives a signed offset from the
            // midpoint. For example, with t = 0.8 and length 10, the offset is 3.
            line0.ClosestPointTo(C, ref dim_z); dim_z = (dim_z - 0.5) * dim_x;

            // The reference triangle has base (0,0)-(1,0) and apex (0.5, sqrt(0.75)). This scale
            // stretches the base to length dim_x and lifts the apex to height dim_y, so a point
            // (x, y) becomes (x·dim_x, y·dim_y/sqrt(0.75)). The zero z factor flattens the result
            // onto the XY plane.
            OnXform x0 = new OnXform(); x0.Scale(dim_x, dim_y / Math.Sqrt(0.75), 0);
            // The shear adds y·dim_z/dim_y to x. This moves the apex from x = dim_x/2 to dim_x/2 +
            // dim_z, which lines it up with C's projection onto AB, while points on the base (y =
            // 0) stay in place.
            OnXform x1 = new OnXform(); x1.Shear(OnPlane.World_xy, new On3dVector(1, 0, 0), new On3dVector(dim_z / dim_y, 1, 0), new On3dVector(0, 0, 1));
            OnXform x2 = new OnXform(); x2.ChangeBasis(plane, OnPlane.World_xy);

            // tan(30°)/2 is the inradius of the unit equilateral triangle. Its incircle is
            // therefore centered at (0.5, tan) with that radius, about 0.2887.
            double tan = Math.Tan(Math.PI / 6) / 2;
            OnCircle cir = new OnCircle(new On3dPoint(0.5, tan, 0), tan);
            OnCurve ell = new OnArcCurve(cir).NurbsCurve();

            // The order matters: the shear amount was worked out for the scaled triangle, so it
            // must follow the scale, and the final basis change must come last.
            ell.Transform(x0);
            ell.Transform(x1);
            ell.Transform(x2);
            #endregion

            DA.SetData(0, new GH_Curve(ell));
            DA.SetData(1, new GH_Plane(plane));
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{679A9C6A-AB97-4c20-B02C-680F9A9A1A44}"); }
        }

        protected override System.Drawing.Bitmap Internal_Icon_24x24
        {
            get { return Properties.Resources.Custom_24x24_SteinerEllipse; }
        }
    }
}
