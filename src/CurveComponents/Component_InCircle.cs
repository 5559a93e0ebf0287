/*
 * Finds the incircle of the triangle ABC, outputting the circle, its plane and its radius. The
 * center is found as the crossing of the angle bisectors at A and at B. The radius is the distance
 * from that center to side AB. Degenerate triangles (a near-zero side or collinear corners) are
 * reported as errors before any construction happens.
 */
using System;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

using RMA.OpenNURBS;

namespace CurveComponents
{
    public class Component_InCircle : GH_Component
    {
        public Component_InCircle()
            : base("InCircle", "InCircle", "Create the incircle of a triangle.",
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
            pManager.Register_CircleParam("Circle", "C", "Resulting circle");
            pManager.Register_PlaneParam("Plane", "P", "Circle plane");
            pManager.Register_DoubleParam("Radius", "R", "Circle radius");

            pManager[1].Hidden = true;
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            On3dPoint A = null; if (!DA.GetData(0, out A)) return; if (!A.IsValid()) return;
            On3dPoint B = null; if (!DA.GetData(1, out B)) return; if (!B.IsValid()) return;
            On3dPoint C = null; if (!DA.GetData(2, out C)) return; if (!C.IsValid()) return;

            // The three edge vectors go around the triangle A→B→C→A. The degeneracy checks and
            // bisector directions below rely on this winding.
            On3dVector ab = B - A;
            On3dVector bc = C - B;
            On3dVector ca = A - C;

            // A near-zero edge means two corners coincide, which leaves no triangle to inscribe a
            // circle in.
            if (ab.IsTiny() || bc.IsTiny() || ca.IsTiny())
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Triangle is degenerate, solution is not possible");
                return;
            }

            // Parallel (or anti-parallel) AB and BC means all three corners lie on one line, so
            // there is no interior angle to bisect.
            if (ab.IsParallelTo(bc) != 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Triangle is degenerate, solution is not possible");
                return;
            }

            // The edges must be unit length so that adding two of them gives a direction halfway
            // between them, which is the angle bisector.
            ab.Unitize(); bc.Unitize(); ca.Unitize();

            // -ca points from A toward C and ab points from A toward B. Their unit sum therefore
            // bisects the angle at A. The second line does the same at B using -ab (B toward A)
            // and bc.
            OnLine line0 = new OnLine(A, A + (-ca + ab));
            OnLine line1 = new OnLine(B, B + (-ab + bc));

            double X = 0;
            double Y = 0;

            // X and Y receive the parameters of the crossing on line0 and line1. Only X is used,
            // to evaluate the center on line0.
            if (!OnUtil.ON_Intersect(line0, line1, ref X, ref Y))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Incircle center could not be solved");
                return;
            }

            // The center of the plane is the bisector crossing, and its normal is the cross
            // product of two edges, so the circle lies in the triangle's plane.
            OnPlane plane = new OnPlane(
                line0.PointAt(X),
                OnUtil.ON_CrossProduct(ab, bc)
            );

            OnLine side = new OnLine(A, B);
            // The incircle touches every side, so the distance from the center to any one side
            // gives the radius. For corners (0,0), (4,0) and (0,3), the center is (1,1) and the
            // distance to AB is 1.
            double R = side.DistanceTo(plane.origin);

            GH_Circle Cir = new GH_Circle(plane, R);

            DA.SetData(0, Cir);
            DA.SetData(1, plane);
            DA.SetData(2, R);
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{28B1C4D4-AB1C-4309-ACCD-1B7A954ED948}"); }
        }

        protected override System.Drawing.Bitmap Internal_Icon_24x24
        {
            get { return Properties.Resources.Custom_24x24_InCircle; }
        }
    }
}
