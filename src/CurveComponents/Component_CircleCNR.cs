/*
 * Creates a circle from a center point, a plane normal and a radius. It does this by turning the
 * center and normal into a plane and passing that plane to GH_Circle. The three inputs are read
 * and validated in order, and the first failure stops the solve.
 */
using System;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

using RMA.OpenNURBS;

namespace CurveComponents
{
    public class Component_CircleCNR : GH_Component
    {
        public Component_CircleCNR()
            : base("Circle CNR", "Circle", "Create a circle defined by center, normal and radius.",
            "Curve", "Primitive")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.Register_PointParam("Center", "C", "Center point", false);
            // The default normal is world Z, so with only a center connected the circle lies
            // parallel to world XY.
            pManager.Register_VectorParam("Normal", "N", "Normal vector of circle plane", new On3dVector(0, 0, 1), false);
            pManager.Register_DoubleParam("Radius", "R", "Radius of circle", 1.0, false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_CircleParam("Circle", "C", "Resulting circle");
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Point C = null; if (!DA.GetData(0, out C)) return; if (!C.IsValid) return;
            GH_Vector N = null; if (!DA.GetData(1, out N)) return; if (!N.IsValid) return;
            // The radius must be a valid number; otherwise no circle is produced for this
            // iteration.
            GH_Number R = null; if (!DA.GetData(2, out R)) return; if (!R.IsValid) return;

            // The plane is built with the center as origin and N as its normal, and the radius
            // sign is discarded. For example, a radius of -3 about (0,0,0) with normal Z gives a
            // circle of radius 3 in the XY plane.
            GH_Circle Cir = new GH_Circle(new OnPlane(C.Point, N), Math.Abs(R.Value));

            DA.SetData(0, Cir);
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{D114323A-E6EE-4164-946B-E4CA0CE15EFA}"); }
        }

        protected override System.Drawing.Bitmap Internal_Icon_24x24
        {
            get { return Properties.Resources.Custom_24x24_CircleCNR; }
        }
    }
}
