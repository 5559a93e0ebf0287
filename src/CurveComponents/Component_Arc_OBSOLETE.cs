/*
 * Builds an arc as the part of a circle that lies within an angle interval, and outputs the arc
 * and its length. The circle is defined by a base plane and a radius. With the default inputs
 * (world XY plane, radius 1, interval 0 to π) the result is a half circle of length π. Inputs are
 * read in order, and a missing or unset one stops the solve.
 */
using System;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;

using RMA.OpenNURBS;

namespace CurveComponents
{
    public class Component_Arc_OBSOLETE : GH_Component
    {
        public Component_Arc_OBSOLETE()
            : base("Arc [OBSOLETE]", "Arc", "Create an arc defined by base plane, radius and angle interval.",
            "Curve", "Primitive")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // The defaults let the component produce an arc with nothing connected. Each default
            // is a fresh object, so the World_xy constant is not shared with the parameter.
            pManager.Register_PlaneParam("Plane", "P", "Base plane of arc", new OnPlane(OnPlane.World_xy), false);
            pManager.Register_DoubleParam("Radius", "R", "Radius of arc", 1.0, false);
            pManager.Register_IntervalParam("Angle", "A", "Angle interval in radians", new OnInterval(0, Math.PI), false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_CurveParam("Arc", "A", "Resulting arc");
            pManager.Register_DoubleParam("Length", "L", "Arc length");
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            OnPlane P = null;
            // R starts as NaN and A and P start as null, so the checks below can tell when a read
            // succeeded but left a value unset.
            double R = Double.NaN;
            OnInterval A = null;

            if (!DA.GetData(0, out P)) return;
            if (!DA.GetData(1, out R)) return;
            if (!DA.GetData(2, out A)) return;

            if (P == null) return;
            if (A == null) return;
            // Any NaN radius that reaches this point means no usable number arrived, so the arc is
            // not built.
            if (Double.IsNaN(R)) return;

            // The interval is taken in radians on the circle's plane. For example, radius 2 with
            // interval 0 to π/2 gives a quarter arc of length π.
            OnArc Arc = new OnArc(new OnCircle(P, R), A);

            DA.SetData(0, Arc);
            DA.SetData(1, Arc.Length());
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{FD9FE288-A188-4e9b-A464-1148876D18ED}"); }
        }

        protected override System.Drawing.Bitmap Internal_Icon_24x24
        {
            get { return Properties.Resources.Custom_24x24_Arc; }
        }
    }
}
