/*
 * Builds an ellipse on a base plane from an x radius and a y radius. It also computes the two
 * focus points, placed along whichever plane axis carries the larger radius. Equal radii make a
 * circle, and both foci are then placed at the plane origin. The ellipse goes to output 0, and the
 * foci go to the two hidden point outputs.
 */
using System;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

using RMA.OpenNURBS;

namespace CurveComponents
{
    public class Component_Ellipse : GH_Component
    {
        public Component_Ellipse()
            : base("Ellipse", "Ellipse", "Create an ellipse defined by base plane and two radii.",
            "Curve", "Primitive")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.Register_PlaneParam("Base", "B", "Base plane of ellipse", new OnPlane(OnPlane.World_xy), false);
            pManager.Register_DoubleParam("Radius 1", "R1", "Radius in {x} direction", 1, false);
            pManager.Register_DoubleParam("Radius 2", "R2", "Radius in {y} direction", 1, false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_CurveParam("Ellipse", "E", "Resulting ellipse");
            pManager.Register_PointParam("Focus 1", "F1", "First focus point");
            pManager.Register_PointParam("Focus 2", "F2", "Second focus point");

            // Both focus outputs are hidden from preview so only the ellipse draws by default,
            // while the points remain available downstream.
            pManager[1].Hidden = true;
            pManager[2].Hidden = true;
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Plane P = null; if (!DA.GetData(0, out P)) return; if (!P.IsValid) return;
            GH_Number R0 = null; if (!DA.GetData(1, out R0)) return; if (!R0.IsValid) return;
            GH_Number R1 = null; if (!DA.GetData(2, out R1)) return; if (!R1.IsValid) return;

            // R0 is the radius along the plane's x axis and R1 the radius along its y axis, as
            // passed to OnEllipse.
            OnEllipse Ell = new OnEllipse(P, R0.Value, R1.Value);

            On3dPoint F1, F2;

            // With equal radii the ellipse is a circle, whose two foci coincide at the center.
            if (R0.Value == R1.Value)
            {
                F1 = new On3dPoint(P.origin);
                F2 = new On3dPoint(P.origin);
            }
            else
            {
                // The radii are measured as distances from the origin to points on the plane axes.
                // This turns each radius into a non-negative length before comparing and squaring.
                double dist_x = P.origin.DistanceTo(P.PointAt(R0.Value, 0));
                double dist_y = P.origin.DistanceTo(P.PointAt(0, R1.Value));

                // The foci lie on the major axis, so the larger of the two lengths decides whether
                // they go along x or along y.
                if (dist_x > dist_y)
                {
                    // Focal distance is sqrt(a² - b²). For radii 5 and 3 this gives sqrt(25 - 9) =
                    // 4, so the foci sit at x = -4 and x = +4 on the plane.
                    double dist_z = Math.Sqrt(dist_x * dist_x - dist_y * dist_y);

                    F1 = new On3dPoint(P.PointAt(-dist_z, 0));
                    F2 = new On3dPoint(P.PointAt(+dist_z, 0));
                }
                else
                {
                    // Here y is the major axis. For radii 3 and 5 the foci are at y = +4 and y =
                    // -4.
                    double dist_z = Math.Sqrt(dist_y * dist_y - dist_x * dist_x);

                    F1 = new On3dPoint(P.PointAt(0, +dist_z));
                    F2 = new On3dPoint(P.PointAt(0, -dist_z));
                }
            }

            DA.SetData(0, Ell);
            DA.SetData(1, F1);
            DA.SetData(2, F2);
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{46B5564D-D3EB-4bf1-AE16-15ED132CFD88}"); }
        }

        protected override System.Drawing.Bitmap Internal_Icon_24x24
        {
            get { return Properties.Resources.Custom_24x24_Ellipse; }
        }
    }
}
