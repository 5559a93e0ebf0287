/*
 * Extracts the part of a curve that lies in a given parameter interval, as a NURBS curve. Before
 * extraction the interval is copied, put in increasing order and clipped to the curve's domain. A
 * failed conversion only raises a warning.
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
    public class Component_SubCurve : GH_Component
    {
        public Component_SubCurve()
            : base("Sub Curve", "SubCrv", "Create a curve from the sub-domain of a base curve.", "Curve", "Spline")
        {
         }

		protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
		{
			pManager.Register_CurveParam("Base curve", "C", "Base curve", false);
			pManager.Register_IntervalParam("Domain", "D", "Sub-domain to extract", false);
		}

		protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
		{
			pManager.Register_CurveParam("Curve", "C", "Resulting sub curve");
		}

		protected override void SolveInstance(Grasshopper.Kernel.IGH_DataAccess DA)
		{
			GH_Curve curve = null;
			GH_Interval domain = null;

			if (!DA.GetData(0, ref curve))
				return;

			if (!DA.GetData(1, ref domain))
				return;

			if (!curve.IsValid) return;
			if (!domain.IsValid) return;

			// Working on a duplicate leaves the input interval unchanged while it is reordered and
			// clipped.
			GH_Interval dupl = domain.DuplicateInterval();
			// MakeIncreasing swaps reversed ends, so [5, 2] becomes [2, 5].
			dupl.MakeIncreasing();

			// Big hack to prevent domain extraction failures
			if (dupl.Min() < curve.Curve.Domain().Min())
				dupl.set_m_t(0, curve.Curve.Domain().Min());
			// Clips the upper end in the same way as the lower end above. Example: on a curve with
			// domain [0, 10], an input of [12, -3] becomes [-3, 12] and ends up as [0, 10].
			if (dupl.Max() > curve.Curve.Domain().Max())
				dupl.set_m_t(1, curve.Curve.Domain().Max());

			OnNurbsCurve subcrv = new OnNurbsCurve();
			// GetNurbForm returns 0 on failure. It is called with a tolerance of 0.00001 and with
			// dupl, which restricts the result to the sub-domain.
			if (curve.Curve.GetNurbForm(ref subcrv, 0.00001, dupl) == 0)
			{
				AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Failed to extract subcurve.");
				return;
			}

			DA.SetData(0, new GH_Curve(subcrv));
		}

        public override Guid ComponentGuid
        {
            get { return new Guid("{429CBBA9-55EE-4e84-98EA-876C44DB879A}"); }
        }

		protected override System.Drawing.Bitmap Internal_Icon_24x24
		{
			get { return CurveComponents.Properties.Resources.Custom_24x24_SubCurve; }
		}
	}
}
