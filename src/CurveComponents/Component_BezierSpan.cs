/*
 * Reads two points and two tangent vectors, builds a clamped cubic NURBS curve with four control
 * points (a single Bezier span), and outputs the curve, its length and its parameter domain. Every
 * input is required, so if any one is missing or invalid the solve stops before any output is set.
 */
using System;
using System.Linq;
using System.Drawing;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

using RMA.OpenNURBS;

namespace CurveComponents
{
    /// <summary>
    /// Builds a single cubic span that leaves A along At and arrives at B along Bt: the inner
    /// control points are A + At and B - Bt.
    /// </summary>
    public class Component_BezierSpan : GH_Component
    {
        public Component_BezierSpan()
            : base("Bezier Span", "BzSpan", "Create a bezier span from endpoints and tangents.", "Curve", "Spline")
        {
         }

		protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
		{
			pManager.Register_PointParam("Start point", "A", "Start of curve", false);
			pManager.Register_VectorParam("Start tangent", "At", "Tangent at start", false);
			pManager.Register_PointParam("End point", "B", "End of curve", false);
			pManager.Register_VectorParam("End tangent", "Bt", "Tangent at end", false);
		}

		protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
		{
			pManager.Register_CurveParam("Curve", "C", "Resulting bezier span");
			pManager.Register_DoubleParam("Length", "L", "Curve length");
			pManager.Register_IntervalParam("Domain", "D", "Curve domain");
		}

		protected override void SolveInstance(Grasshopper.Kernel.IGH_DataAccess DA)
		{
			GH_Point A = null;
			GH_Vector At = null;
			GH_Point B = null;
			GH_Vector Bt = null;

			// GetData returns false when the input has no usable item, so a missing input leaves
			// all three outputs unset.
			if (!DA.GetData(0, ref A))
				return;

			if (!DA.GetData(1, ref At))
				return;

			if (!DA.GetData(2, ref B))
				return;

			if (!DA.GetData(3, ref Bt))
				return;

			if (!A.IsValid) return;
			if (!At.IsValid) return;
			if (!B.IsValid) return;
			if (!Bt.IsValid) return;

			// The arguments give degree 3, non-rational, order 4 and 4 control points. openNURBS
			// then expects order + cv_count - 2 = 6 knots, which are set below.
			OnNurbsCurve crv = new OnNurbsCurve(3, false, 4, 4);
			crv.SetCV(0, A.Point);
			crv.SetCV(1, A.Point + At);
			crv.SetCV(2, B.Point - Bt);
			crv.SetCV(3, B.Point);
			// The knots 0,0,0,1,1,1 clamp the curve to its end control points. As a result it runs
			// exactly from A to B, and its domain is [0,1], which is the interval output in D.
			crv.SetKnot(0, 0.0);
			crv.SetKnot(1, 0.0);
			crv.SetKnot(2, 0.0);
			crv.SetKnot(3, 1.0);
			crv.SetKnot(4, 1.0);
			crv.SetKnot(5, 1.0);

			if (crv != null)
			{
				DA.SetData(0, new GH_Curve(crv));
				double length = 0.0;
				// If the length evaluation fails, L reports 0.0 rather than being left empty.
				if (crv.GetLength(ref length))
				{
					DA.SetData(1, length);
				}
				else
				{
					DA.SetData(1, 0.0);
				}
				DA.SetData(2, crv.Domain());
			}
		}

        public override Guid ComponentGuid
        {
            get { return new Guid("{30CE59CE-22A1-49ee-9E21-E6D16B3684A8}"); }
        }

		protected override System.Drawing.Bitmap Internal_Icon_24x24
		{
			get { return CurveComponents.Properties.Resources.Custom_24x24_BezierCurve; }
		}
	}
}
