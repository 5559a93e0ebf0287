/*
 * Offsets a curve along a surface by a given distance and joins the resulting pieces. The flow
 * matches the planar offset, except that the surface's BRep takes the place of a plane. A zero
 * distance returns a duplicate of the input, and the document tolerance is used for both the
 * offset and the join.
 */
using System;
using System.Drawing;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

using RMA.OpenNURBS;
using RMA.Rhino;

namespace CurveComponents
{
    public class Component_OffsetCurveOnSurface : GH_Component
    {
        public Component_OffsetCurveOnSurface()
            : base("OffsetS", "OffsetS", "Offset a curve on a surface with a specified distance.", "Curve", "Util")
        {
        }

		protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
		{
			pManager.Register_CurveParam("Curve", "C", "Curve to offset", false);
			pManager.Register_DoubleParam("Distance", "D", "Offset distance", 1.0, false);
			pManager.Register_SurfaceParam("Surface", "S", "Surface for offset operation", false);
		}

		protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
		{
			pManager.Register_CurveParam("Curve", "C", "Resulting offsets");
		}

		protected override void SolveInstance(Grasshopper.Kernel.IGH_DataAccess DA)
		{
			GH_Curve curve = null;
			GH_Number distance = null;
			GH_Surface surface = null;

			if (!DA.GetData(0, ref curve))
				return;

			if (!DA.GetData(1, ref distance))
				return;

			// All three inputs are required; if any is missing, the solve ends with no output.
			if (!DA.GetData(2, ref surface))
				return;

			if (!curve.IsValid) return;
			if (!distance.IsValid) return;
			if (!surface.IsValid) return;

			if (distance.Value == 0.0)
			{
				DA.SetData(0, curve.DuplicateCurve());
				return;
			}

			OnCurve[] offsetCurves = null;

			// The offset runs on face index 0 of the surface's BRep, and it counts as done only
			// when the call returns success.
			if (RhUtil.RhinoOffsetCurveOnSrf(curve.Curve, surface.BRep, 0, distance.Value, DocumentTolerance(), out offsetCurves) == IRhinoCommand.result.success)
			{
				// A success with no result array leaves the output empty without any message.
				if (offsetCurves != null)
				{
					OnCurve[] joinedCurves = null;
					// If joining yields no array, the separate offset pieces are output with a
					// warning instead.
					OnUtil.ON_JoinCurves(offsetCurves, out joinedCurves, DocumentTolerance());
					if (joinedCurves != null)
					{
						DA.SetDataList(0, joinedCurves);
						return;
					}
					else
					{
						AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Offset succeeded, but join failed. Output may be segmented.");
						DA.SetDataList(0, offsetCurves);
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
            get { return new Guid("{B6F5CB51-F260-4c74-BF73-DEB47DE1BF91}"); }
        }

		protected override System.Drawing.Bitmap Internal_Icon_24x24
		{
			get { return CurveComponents.Properties.Resources.Custom_24x24_OffsetOnSurface; }
		}
	}
}
