/*
 * Joins a list of curves with the Rhino merge routine, using the active document's absolute
 * tolerance. With no curves it warns, and a single curve is passed through as a duplicate. Two or
 * more curves are loaded, merged, and each merged result is written to the output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

using RMA.OpenNURBS;
using RMA.Rhino;

namespace CurveComponents
{
    public class Component_JoinCurves_OBSOLETE : GH_Component
    {
        public Component_JoinCurves_OBSOLETE()
            : base("Join Curves [OBSOLETE]", "Join",
			"This component is obsolete. It has been replaced by a better Join curves component.",
			"Curve", "Util")
        {
        }

		/// <summary>
		/// Hidden exposure keeps the component out of the toolbar panels while it can still be
		/// solved.
		/// </summary>
		public override GH_Exposure Exposure
			{ get { return GH_Exposure.hidden; } }

		protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
		{
			pManager.Register_CurveParam("Curves", "C", "Curves to join", true);
		}

		protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
		{
			pManager.Register_CurveParam("Curves", "C", "Join result");
		}

		protected override void SolveInstance(Grasshopper.Kernel.IGH_DataAccess DA)
		{
			List<GH_Curve> curves = new List<GH_Curve>();
			if (!DA.GetDataList(0, curves))
				return;

			if (curves.Count == 0)
			{
				AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "No curve geometry was provided");
				return;
			}
			else if (curves.Count == 1)
			{
				// A lone curve needs no merging, so its duplicate is output directly.
				DA.SetData(0, curves[0].DuplicateCurve());
				return;
			}

			List<OnCurve> ncurves = new List<OnCurve>();
			for (int i = 0; i < curves.Count; i++)
			{
				// Each curve whose geometry fails to load is skipped with its own warning, so the
				// merge may run on fewer curves than were supplied.
				if (curves[i].LoadGeometry())
				{
					ncurves.Add(curves[i].Curve);
				}
				else
				{
					AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Curve geometry failed to load");
				}
			}
			// If every load failed, there is nothing to merge.
			if (ncurves.Count == 0)
			{
				AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "No curve geometry could be loaded");
				return;
			}

			OnCurve[] merged = null;
			// The tolerance is taken from the active Rhino document, and the final false is passed
			// unchanged to RhinoMergeCurves.
			if (RhUtil.RhinoMergeCurves(ncurves.ToArray(), ref merged, RhUtil.RhinoApp().ActiveDoc().AbsoluteTolerance(), false))
			{
				// A successful merge can still return no array. That case is reported as an error
				// instead of producing empty output.
				if (merged == null)
				{
					AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Joining algorithm failed to return results");
					return;
				}

				for (int i = 0; i < merged.Length; i++)
				{
					DA.SetData(0, new GH_Curve(merged[i]));
				}
			}
			else
			{
				AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Curve joining failed");
			}
		}

        public override Guid ComponentGuid
        {
            get { return new Guid("{54531A39-8C5F-417c-8607-D66335412AEC}"); }
        }

		protected override System.Drawing.Bitmap Internal_Icon_24x24
		{
			get { return CurveComponents.Properties.Resources.Custom_24x24_JoinCurves; }
		}
	}
}
