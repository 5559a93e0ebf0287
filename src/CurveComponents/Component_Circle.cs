/*
 * Creates a circle from a base plane and a radius, and outputs it as a Grasshopper circle. Each
 * input is checked for validity before use, so invalid data ends the solve with no output.
 */
using System;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

using RMA.OpenNURBS;

namespace CurveComponents
{
    public class Component_Circle : GH_Component
    {
        public Component_Circle()
            : base("Circle", "Cir", "Create a circle defined by base plane and radius.",
            "Curve", "Primitive")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // The defaults are the world XY plane and radius 1, so an unconnected component still
            // yields a unit circle.
            pManager.Register_PlaneParam("Plane", "P", "Base plane of circle", new OnPlane(OnPlane.World_xy), false);
            pManager.Register_DoubleParam("Radius", "R", "Radius of circle", 1.0, false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_CircleParam("Circle", "C", "Resulting circle");
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // If a plane fails to read or is invalid, the solve stops here and the circle output
            // stays empty.
            GH_Plane P = null; if (!DA.GetData(0, out P)) return; if (!P.IsValid) return;
            GH_Number R = null; if (!DA.GetData(1, out R)) return; if (!R.IsValid) return;

            // The sign of the radius is dropped, so a radius of -2 gives the same circle as 2.
            GH_Circle C = new GH_Circle(P, Math.Abs(R.Value));

            DA.SetData(0, C);
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{807B86E3-BE8D-4970-92B5-F8CDCB45B06B}"); }
        }

        protected override System.Drawing.Bitmap Internal_Icon_24x24
        {
            get { return Properties.Resources.Custom_24x24_Circle; }
        }
    }
}
