/*
 * Builds an arc that starts at A, passes through B and ends at C, then outputs the arc, its plane
 * and its radius. Grasshopper registers the three inputs and three outputs once, then calls
 * SolveInstance for each matched set of points. The output order fixes the indices that SetData
 * uses.
 */
using System;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

using RMA.OpenNURBS;

namespace CurveComponents
{
    public class Component_Arc3Pt_OBSOLETE : GH_Component
    {
        public Component_Arc3Pt_OBSOLETE()
            : base("Arc 3Pt [OBSOLETE]", "Arc", "Create an arc through three points.",
            "Curve", "Primitive")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.Register_PointParam("Point A", "A", "Start point of arc", false);
            pManager.Register_PointParam("Point B", "B", "Point on arc interior", false);
            pManager.Register_PointParam("Point C", "C", "End point of arc", false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_CurveParam("Arc", "A", "Resulting arc");
            pManager.Register_PlaneParam("Plane", "P", "Arc plane");
            pManager.Register_DoubleParam("Radius", "R", "Arc radius");

            // Index 1 is the Plane output. Hiding it keeps the plane from drawing in the viewport,
            // while its data still flows to connected components.
            pManager[1].Hidden = true;
        }

        public override GH_Exposure Exposure
        {
            // Hidden exposure keeps the component off the toolbar, but documents that already
            // contain it still load and run.
            get { return GH_Exposure.hidden; }
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // If any point cannot be read, the method returns before building the arc, so all
            // three outputs stay empty for this iteration.
            On3dPoint A = null; if (!DA.GetData(0, out A)) return;
            On3dPoint B = null; if (!DA.GetData(1, out B)) return;
            On3dPoint C = null; if (!DA.GetData(2, out C)) return;

            OnArc Arc = new OnArc(A, B, C);

            DA.SetData(0, Arc);
            DA.SetData(1, Arc.plane);
            DA.SetData(2, Arc.radius);
        }

        public override Guid ComponentGuid
        {
            // Grasshopper uses this identifier to match saved components to this class, so
            // changing it breaks existing files.
            get { return new Guid("{32C57B97-B653-47dd-B78F-121E89FDD01C}"); }
        }

        protected override System.Drawing.Bitmap Internal_Icon_24x24
        {
            get { return Properties.Resources.Custom_24x24_Arc3Pt; }
        }
    }
}
