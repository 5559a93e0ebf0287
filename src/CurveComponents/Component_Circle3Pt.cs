/*
 * Builds the circle that passes through three points and outputs the circle, its plane and its
 * radius. Each point must both be read and be valid before the GH_Circle three-point constructor
 * runs. The plane and radius are read back from the resulting circle, so they always describe the
 * exact circle that was sent to output 0.
 */
using System;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

using RMA.OpenNURBS;

namespace CurveComponents
{
    public class Component_Circle3Pt : GH_Component
    {
        public Component_Circle3Pt()
            : base("Circle 3Pt", "Circle", "Create a circle defined by three points.",
            "Curve", "Primitive")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.Register_PointParam("Point A", "A", "First point on circle", false);
            pManager.Register_PointParam("Point B", "B", "Second point on circle", false);
            pManager.Register_PointParam("Point C", "C", "Third point on circle", false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_CircleParam("Circle", "C", "Resulting circle");
            pManager.Register_PlaneParam("Plane", "P", "Circle plane");
            pManager.Register_DoubleParam("Radius", "R", "Circle radius");

            // The Plane output (index 1) is hidden from viewport preview, but its data is still
            // available to connected components.
            pManager[1].Hidden = true;
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Any missing or invalid point ends the solve before construction, leaving all three
            // outputs empty.
            GH_Point A = null; if (!DA.GetData(0, out A)) return; if (!A.IsValid) return;
            GH_Point B = null; if (!DA.GetData(1, out B)) return; if (!B.IsValid) return;
            GH_Point C = null; if (!DA.GetData(2, out C)) return; if (!C.IsValid) return;

            // The points are unwrapped from their Grasshopper goo to raw points for the
            // constructor. The circle's plane and radius are then derived from the three points
            // together.
            GH_Circle Cir = new GH_Circle(A.Point, B.Point, C.Point);

            DA.SetData(0, Cir);
            DA.SetData(1, Cir.plane);
            DA.SetData(2, Cir.radius);
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{47886835-E3FF-4516-A3ED-1B419F055464}"); }
        }

        protected override System.Drawing.Bitmap Internal_Icon_24x24
        {
            get { return Properties.Resources.Custom_24x24_Circle3Pt; }
        }
    }
}
