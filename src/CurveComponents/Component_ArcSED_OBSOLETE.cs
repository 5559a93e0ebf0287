/*
 * Builds an arc from a start point, an end point and a tangent direction at the start, then
 * outputs the arc, its plane and its radius. The arc geometry itself comes from the static
 * Component_PolyArc.ARC_SED helper, so this component only gathers inputs and publishes results.
 * The three inputs are read in order, and a missing one stops the solve early.
 */
using System;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;

using RMA.OpenNURBS;

namespace CurveComponents
{
    public class Component_ArcSED_OBSOLETE : GH_Component
    {
        public Component_ArcSED_OBSOLETE()
            : base("Arc SED [OBSOLETE]", "Arc", "Create an arc defined by start point, end point and a tangent vector.",
            "Curve", "Primitive")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.Register_PointParam("Start", "S", "Start point of arc", false);
            pManager.Register_PointParam("End", "E", "End point of arc", false);
            pManager.Register_VectorParam("Direction", "D", "Direction (tangent) at start", false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_CurveParam("Arc", "A", "Resulting arc");
            pManager.Register_PlaneParam("Plane", "P", "Arc plane");
            pManager.Register_DoubleParam("Radius", "R", "Arc radius");

            // Index 1 is the Plane output. It is hidden from viewport preview but still carries
            // data downstream.
            pManager[1].Hidden = true;
        }

        public override GH_Exposure Exposure
        {
            // Hidden exposure removes the component from the toolbar while keeping it loadable
            // from existing documents.
            get { return GH_Exposure.hidden; }
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            On3dPoint S = null; if (!DA.GetData(0, out S)) return;
            On3dPoint E = null; if (!DA.GetData(1, out E)) return;
            On3dVector D = null; if (!DA.GetData(2, out D)) return;

            // The start point, end point and start tangent are passed straight to the shared
            // helper. This keeps the arc construction in one place, shared with the other
            // component that calls it.
            OnArc Arc = Component_PolyArc.ARC_SED(S, E, D);

            // A null result means the helper produced no arc for these inputs. In that case none
            // of the outputs are set, so no plane or radius is read from a missing arc.
            if (Arc == null) return;

            DA.SetData(0, Arc);
            DA.SetData(1, Arc.plane);
            DA.SetData(2, Arc.radius);
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{F17C37AE-B44A-481a-BD65-B4398BE55EC8}"); }
        }

        protected override System.Drawing.Bitmap Internal_Icon_24x24
        {
            get { return Properties.Resources.Custom_24x24_ArcSED; }
        }
    }
}
