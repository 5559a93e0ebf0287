/*
 * Reverses a curve and reports whether it did so. With no guide the curve is always reversed; with
 * a guide it is reversed only when its sampled tangents mostly run against the guide's. The
 * direction test samples both curves at the same normalized parameters and keeps a tally of
 * tangent agreement.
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
    public class Component_FlipCurve : GH_Component
    {
        public Component_FlipCurve()
            : base("Flip", "Flip", "Flip a curve using an optional guide curve.", "Curve", "Util")
        {
        }

		protected override string HelpDescription
		{
			get
			{
				return Description + " If more than 50% of the base curve orientation is anti-parallel to the guide curve, the base curve is flipped and the 'flip action' is set to True." +
					"If no guide is provided, the curve is always flipped.";
			}
		}

		protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
		{
			pManager.Register_CurveParam("Curve", "C", "Curve to offset", false);
			pManager.Register_CurveParam("Guide", "G", "Optional guide curve", false);
			// Because the guide is optional, the solve can run with only a curve, which takes the
			// unconditional flip path below.
			pManager[1].Optional = true;
		}

		protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
		{
			pManager.Register_CurveParam("Curve", "C", "Flipped curve");
			pManager.Register_BooleanParam("Flag", "F", "Flip action");
		}

		protected override void SolveInstance(Grasshopper.Kernel.IGH_DataAccess DA)
		{
			GH_Curve curve = null;
			GH_Curve guide = null;

			if (!DA.GetData(0, ref curve))
				return;

			// The result of this call is not checked. An absent guide leaves guide null, and that
			// selects the always-flip branch.
			DA.GetData(1, ref guide);

			if (!curve.IsValid) return;

			if (guide == null)
			{
				// The reversal is applied to a duplicate, so the input curve keeps its original
				// direction.
				OnCurve crv = curve.Curve.DuplicateCurve();
				crv.Reverse();
				DA.SetData(0, crv);
				DA.SetData(1, true);
				return;
			}

			if (!guide.IsValid) return;

			OnCurve basec = curve.Curve.DuplicateCurve();
			OnCurve guidec = guide.Curve;

			// The sampling density follows whichever curve has more spans, using four samples per
			// span. Example: 1 and 2 spans give segmax 2 and delta 0.125, so t takes nine values,
			// 0, 0.125, …, 1.0.
			int segmax = Math.Max(basec.SpanCount(), guidec.SpanCount());
			double delta = 1.0 / (segmax * 4);
			int dorcnt = 0;

			for (double t = 0; t <= 1.0; t += delta)
			{
				// ParameterAt maps the normalized t onto each curve's own domain. This lets curves
				// with different parameter ranges be compared at matching fractions of their
				// domains.
				double bd = basec.Domain().ParameterAt(t);
				double gud = guidec.Domain().ParameterAt(t);

				On3dVector btan = basec.TangentAt(bd);
				On3dVector gtan = guidec.TangentAt(gud);

				// IsParallelTo yields +1 for parallel, -1 for anti-parallel and 0 otherwise,
				// within the π/2 angle tolerance. dorcnt therefore ends as the count of parallel
				// samples minus the count of anti-parallel ones.
				dorcnt += btan.IsParallelTo(gtan, 0.5 * Math.PI);
			}

			// The curve is reversed only when anti-parallel samples outnumber parallel ones. A tie
			// or a positive tally leaves the direction unchanged and sets F to false.
			if (dorcnt < 0)
			{
				basec.Reverse();
				DA.SetData(0, basec);
				DA.SetData(1, true);
			}
			else
			{
				DA.SetData(0, basec);
				DA.SetData(1, false);
			}
		}

        public override Guid ComponentGuid
        {
            get { return new Guid("{22990B1F-9BE6-477c-AD89-F775CD347105}"); }
        }

		protected override System.Drawing.Bitmap Internal_Icon_24x24
		{
			get { return CurveComponents.Properties.Resources.Custom_24x24_CurveFlip; }
		}
	}
}
