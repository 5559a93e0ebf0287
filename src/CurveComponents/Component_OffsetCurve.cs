/*
 * Offsets a planar curve by a signed distance within a chosen plane, using a selectable corner
 * style, and then joins the resulting pieces. Tolerances come from the document, and the distance
 * tolerance is tightened for small offsets. A zero distance returns a duplicate of the input
 * instead of offsetting.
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
    public class Component_OffsetCurve : GH_Component
    {
        public Component_OffsetCurve()
            : base("Offset", "Offset", "Offset a curve with a specified distance.", "Curve", "Util")
        {
        }

		protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
		{
			pManager.Register_CurveParam("Curve", "C", "Curve to offset", false);
			pManager.Register_DoubleParam("Distance", "D", "Offset distance", 1.0, false);
			pManager.Register_PlaneParam("Plane", "P", "Plane for offset operation", new OnPlane(OnPlane.World_xy), false);
			// After clamping in the solve, this integer is passed as the corner-style argument of
			// RhinoOffsetCurve.
			pManager.Register_IntegerParam("Corners", "C", "Corner type (none = 0, sharp = 1, round = 2, smooth = 3, chamfer = 4)", 1, false);
		}

		protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
		{
			pManager.Register_CurveParam("Curve", "C", "Resulting offsets");
		}

		protected override void SolveInstance(Grasshopper.Kernel.IGH_DataAccess DA)
		{
			GH_Curve curve = null;
			GH_Number distance = null;
			GH_Plane plane = null;
			GH_Integer corners = null;

			if (!DA.GetData(0, ref curve))
				return;

			if (!DA.GetData(1, ref distance))
				return;

			if (!DA.GetData(2, ref plane))
				return;

			if (!DA.GetData(3, ref corners))
				return;

			if (!curve.IsValid) return;
			if (!distance.IsValid) return;
			if (!plane.IsValid) return;

			// Only the magnitude of the distance feeds the tolerance; the signed value goes to the
			// offset itself.
			double distance_abs = Math.Abs(distance.Value);
			// The tolerance is capped at one tenth of the offset distance. Example: a document
			// tolerance of 0.01 and a distance of -0.05 give min(0.01, 0.005) = 0.005.
			double tolerance = Math.Min(DocumentTolerance(), 0.1 * distance_abs);
			double angleTolerance = DocumentAngleTolerance();
			int cornerType = corners.Value;

			// Clamp the corner type against the defined range.
			cornerType = Math.Min(cornerType, 4);
			cornerType = Math.Max(cornerType, 0);

			// An exact zero skips the offset and outputs a duplicate. Zero would otherwise also
			// have made the tolerance above zero.
			if (distance.Value == 0.0)
			{
				DA.SetData(0, curve.DuplicateCurve());
				return;
			}

			OnCurve[] offsetCurves = null;
			// The plane's normal and origin define the offset plane, and the returned pieces are
			// placed in offsetCurves.
			bool ok = RhUtil.RhinoOffsetCurve(curve.Curve, plane.zaxis, plane.origin, distance.Value, out offsetCurves, tolerance, angleTolerance, cornerType);
			if (ok)
			{
				// A successful offset that returns no array leaves the output empty and adds no
				// message.
				if (offsetCurves != null)
				{
					OnCurve[] joinedCurves = null;
					// The pieces are joined with the same tolerance used for the offset. If
					// joining yields no array, the unjoined pieces are output with a warning.
					OnUtil.ON_JoinCurves(offsetCurves, out joinedCurves, tolerance);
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

		/// <summary>
		/// Offsets one curve with corner type 0 and returns only the first resulting piece. It
		/// returns null when the offset call fails or produces no pieces.
		/// </summary>
		private static OnCurve OffsetSegment(IOnCurve crv, IOnPlane plane, double distance, double tol, double angtol)
		{
			OnCurve[] offsetCurves = null;
			if (!RhUtil.RhinoOffsetCurve(crv, plane.zaxis, plane.origin, distance, out offsetCurves, tol, angtol, 0))
				return null;

			if (offsetCurves.Length == 0)
				return null;

			return offsetCurves[0];
		}

		private static OnCurve OffsetCurve(IOnCurve crv, IOnPlane plane, double distance, double tol, double angtol)
		{
			return null;
		}

        public override Guid ComponentGuid
        {
            get { return new Guid("{1A38D325-98DE-455c-93F1-BCA431BC1243}"); }
        }

		protected override System.Drawing.Bitmap Internal_Icon_24x24
		{
			get { return CurveComponents.Properties.Resources.Custom_24x24_CurveOffset; }
		}
	}
}
