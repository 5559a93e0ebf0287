/*
 * Offsets a curve within a plane using fixed round corners, then joins the pieces. Each result
 * curve is written through repeated single-item output calls. Tolerances are read from the active
 * Rhino document, and the distance tolerance is capped at a tenth of the offset distance.
 */
using System;
using System.Linq;
using System.Drawing;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

using RMA.OpenNURBS;
using RMA.Rhino;

namespace CurveComponents
{
    public class Component_OffsetCurve_OBSOLETE : GH_Component
    {
        public Component_OffsetCurve_OBSOLETE()
            : base("Offset", "Offset", "Offset a curve with a specified distance.", "Curve", "Util")
        {
        }

		/// <summary>
		/// Hidden exposure keeps this component out of the toolbar panels.
		/// </summary>
		public override GH_Exposure Exposure
			{ get { return GH_Exposure.hidden; } }

		protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
		{
			pManager.Register_CurveParam("Curve", "C", "Curve to offset", false);
			// It shares its name, nickname and description with the newer offset component but has
			// no corner input.
			pManager.Register_DoubleParam("Distance", "D", "Offset distance", 1.0, false);
			pManager.Register_PlaneParam("Plane", "P", "Plane for offset operation", new OnPlane(OnPlane.World_xy), false);
		}

		protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
		{
			pManager.Register_CurveParam("Curve", "C", "Resulting offsets");
		}

		protected override void SolveInstance(Grasshopper.Kernel.IGH_DataAccess DA)
		{
			GH_Curve curve = null;
			GH_Number dist = null;
			GH_Plane plane = null;

			if (!DA.GetData(0, ref curve))
				return;

			if (!DA.GetData(1, ref dist))
				return;

			if (!DA.GetData(2, ref plane))
				return;

			if (!curve.IsValid) return;
			if (!dist.IsValid) return;
			if (!plane.IsValid) return;

			double dist_abs = Math.Abs(dist.Value);
			// Example: an absolute tolerance of 0.01 and a distance of 0.02 give min(0.01, 0.002)
			// = 0.002.
			double rhtol = Math.Min(RhUtil.RhinoApp().ActiveDoc().AbsoluteTolerance(), 0.1 * dist_abs);
			double rhangtol = RhUtil.RhinoApp().ActiveDoc().AngleToleranceRadians();
			// The document angle tolerance read above is replaced by a fixed π × 0.1, about 18
			// degrees, and that is the value the offset receives.
			rhangtol = Math.PI * 0.1;
			int rhtype = 2;  // round corners by default

			// A zero distance returns a duplicate before the offset, which also keeps the zero
			// tolerance from reaching it.
			if (dist.Value == 0.0)
			{
				DA.SetData(0, curve.DuplicateCurve());
				return;
			}

			OnCurve[] offcrv = null;
			bool ok = RhUtil.RhinoOffsetCurve(curve.Curve, plane.zaxis, plane.origin, dist.Value, out offcrv, rhtol, rhangtol, rhtype);
			if (ok)
			{
				if (offcrv != null)
				{
					OnCurve[] joined = null;
					// Joining reuses the offset tolerance. When it returns no array, the raw
					// pieces are output after a warning.
					OnUtil.ON_JoinCurves(offcrv, out joined, rhtol);
					if (joined != null)
					{
						for (int i = 0; i < joined.Length; i++)
							DA.SetData(0, joined[i]);
						return;
					}
					else
					{
						AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Offset succeeded, but join failed. Output may be segmented.");
						for (int i = 0; i < offcrv.Length; i++)
							DA.SetData(0, offcrv[i]);
						return;
					}
				}
			}
			else
			{
				AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Curve offset failed.");
			}
		}

        public override Guid ComponentGuid
        {
            get { return new Guid("{8E2F63D7-0EC4-43f8-8AAC-E105EB92224B}"); }
        }

		protected override System.Drawing.Bitmap Internal_Icon_24x24
		{
			get { return CurveComponents.Properties.Resources.Custom_24x24_CurveOffset; }
		}
	}
}
