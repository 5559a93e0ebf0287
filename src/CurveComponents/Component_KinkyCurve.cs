/*
 * Splits an ordered point list into runs wherever the direction turns sharply, interpolates each
 * run as a separate curve of the given degree, and joins the runs into one polycurve. A run keeps
 * collecting points while the angle between consecutive edge directions stays below the threshold.
 * A sharper turn closes the run, and the next run starts at the corner vertex, so neighbouring
 * pieces share that point. The outputs are the polycurve, its length and its domain.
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
    public class Component_KinkyCurve : GH_Component
    {
        public Component_KinkyCurve()
            : base("Kinky Curve", "KinkCrv", "Create an interpolated curve through a set of points with a kink angle threshold.", "Curve", "Spline")
        {
         }

		protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
		{
			pManager.Register_PointParam("Vertices", "V", "Interpolation points", true);
			pManager.Register_IntegerParam("Degree", "D", "Curve degree", 3, false);
			// The default threshold is 0.17453292519943295 radians, about 10 degrees.
			pManager.Register_DoubleParam("Angle", "A", "Kink angle threshold (in radians)", 0.17453292519943295, false);
		}

		protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
		{
			pManager.Register_CurveParam("Curve", "C", "Resulting nurbs curve");
			pManager.Register_DoubleParam("Length", "L", "Curve length");
			pManager.Register_IntervalParam("Domain", "D", "Curve domain");
		}

		protected override void SolveInstance(Grasshopper.Kernel.IGH_DataAccess DA)
		{
			GH_Integer degree = null;
			GH_Number angle = null;

			if (!DA.GetData(1, ref degree))
				return;

			if (!DA.GetData(2, ref angle))
				return;

			// Degrees outside 1 to 11 are rejected before any points are read.
			if (degree.Value < 1 || degree.Value > 11)
			{
				AddRuntimeMessage(GH_RuntimeMessageLevel.Error, String.Format("Invalid curve degree ({0})", degree));
				return;
			}

			if (!angle.IsValid)
			{
				AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Kink angle threshold not a valid number");
				return;
			}

			List<GH_Point> ghPoints = new List<GH_Point>();
			if (!DA.GetDataList(0, ghPoints))
				return;

			List<On3dPoint> pts = new List<On3dPoint>();
			foreach (GH_Point pt in ghPoints)
			{
				// Null items in the point list are dropped rather than failing the solve.
				if (pt != null) pts.Add(pt.Point);
			}

			if (pts.Count < 2)
			{
				AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Insufficient vertices for a curve");
				return;
			}

			// Collects the interpolated runs in order. AppendAndMatch makes each new run start
			// where the previous one ended.
			OnPolyCurve pline = new OnPolyCurve();

			// ptarray is the current run and v0 is its last edge direction. A null ptarray means
			// no run has started, and a null v0 means the run has only one point; together these
			// select among the loop's three branches.
			On3dPointArray ptarray = null;
			On3dVector v0 = null;
			
			for (int i = 0; i < pts.Count; i++)
			{
				if (ptarray == null)
				{
					ptarray = new On3dPointArray();
					ptarray.Append(pts[i]);
				}
				else if (v0 == null)
				{
					ptarray.Append(pts[i]);
					v0 = (pts[i] - pts[i - 1]);
					v0.Unitize();
				}
				else
				{
					On3dVector v1 = (pts[i] - pts[i - 1]);
					v1.Unitize();
					// Both vectors are unit length, so the dot product is the cosine of the
					// turning angle at pts[i-1].
					double dot = v1 * v0;
					// Rounding can push the dot product just past ±1. There Math.Acos would return
					// NaN, and the comparison below would then always count a kink.
					if (dot < -1.0) dot = -1.0;
					if (dot > 1.0) dot = 1.0;
					double rad = Math.Acos(dot);

					// A turn strictly below the threshold extends the run. A turn equal to or
					// above it ends the run at pts[i-1].
					if (rad < angle.Value)
					{
						v0 = v1;
						ptarray.Append(pts[i]);
					}
					else
					{
						// The finished run holds at least two points, because a kink is only
						// tested once v0 exists.
						OnNurbsCurve interp = RhUtil.RhinoInterpCurve(degree.Value, ptarray, null, null, 1);
						if (interp != null)
							pline.AppendAndMatch(interp);

						v0 = null;
						ptarray = null;
						// Steps back so that the loop's i++ lands on i-1, the corner vertex, which
						// starts the next run. Example: a kink found at i = 3 closes run {0,1,2};
						// i becomes 1, the loop moves to 2, and the new run is {2,3,…}. Each new
						// run starts after the previous run's start, so the loop always advances.
						i -= 2;
					}
				}

			}

			// Interpolates the last run, which the loop leaves open because no kink closed it.
			if (ptarray != null && ptarray.Count() > 1)
			{
				OnNurbsCurve interp = RhUtil.RhinoInterpCurve(degree.Value, ptarray, null, null, 1);
				if (interp != null)
					pline.AppendAndMatch(interp);
			}

			// If every interpolation returned null, nothing is output at all.
			if (pline.Count() == 0) return;
			DA.SetData(0, pline);

			double length = 0.0;
			// If GetLength fails, L is left unset while C and D are still output.
			if (pline.GetLength(ref length))
				DA.SetData(1, length);

			DA.SetData(2, pline.Domain());
		}

        public override Guid ComponentGuid
        {
            get { return new Guid("{6F0993E8-5F2F-4fc0-BD73-B84BC240E78E}"); }
        }

		protected override System.Drawing.Bitmap Internal_Icon_24x24
		{
			get { return CurveComponents.Properties.Resources.Custom_24x24_KinkyCurve; }
		}
	}
}
