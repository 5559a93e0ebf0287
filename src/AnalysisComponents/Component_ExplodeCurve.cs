/*
 * Splits one input curve into pieces and reports the points where the pieces meet. SolveInstance
 * reads the curve and the recursion flag, then passes an empty list to CurveSegments, which
 * appends pieces to it. Vertices are then derived from those pieces. CurveSegments splits
 * poly-curves into their own segments and polylines, or polyline-shaped curves, into straight
 * lines between their points. Any other curve is cut in its NURBS form at kinks and gaps. One list
 * is shared across recursive calls, so pieces are appended in order along the curve.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using RMA.OpenNURBS;

namespace AnalysisComponents
{
    public class Component_ExplodeCurve : GH_Component
    {
        public override Guid ComponentGuid
        {
            get { return new Guid("{AFB96615-C59A-45c9-9CAC-E27ACB1C7CA0}"); }
        }

        protected override System.Drawing.Bitmap Internal_Icon_24x24
        {
            get { return CurveComponents.Properties.Resources.Custom_24x24_DecomposeCurve; }
        }

        public Component_ExplodeCurve() : base("Explode", "Explode", "Decompose a curve into its component parts.", "Curve", "Analysis") { }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.Register_CurveParam("Curve", "C", "Curve to decompose", false);
            // The flag defaults to true, so nested poly-curves are flattened unless the user turns
            // it off.
            pManager.Register_BooleanParam("Recursive", "R", "Recursive decomposition until all segments are atomic", true , false);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.Register_CurveParam("Segments", "S", "Segments that make up the base curve");
            pManager.Register_PointParam("Vertices", "V", "Vertices of the curve segments");
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Grasshopper.Kernel.Types.GH_Curve gh_curve = null;

            if (!DA.GetData<Grasshopper.Kernel.Types.GH_Curve>(0, out gh_curve))
            {
                return;
            }

            if (!gh_curve.LoadGeometry())
            {
                return;
            }

            Grasshopper.Kernel.Types.GH_Boolean gh_bool = null;

            if (!DA.GetData<Grasshopper.Kernel.Types.GH_Boolean>(1, out gh_bool))
            {
                return;
            }

            IOnCurve curve = gh_curve.Curve;
            bool recursive = gh_bool.Value;

            List<OnCurve> segments = new List<OnCurve>();
            List<Grasshopper.Kernel.Types.GH_Point> vertices = new List<Grasshopper.Kernel.Types.GH_Point>();

            CurveSegments(segments, curve, recursive);

            // The vertices are the start of the first piece plus the end of every piece, so n
            // pieces give n+1 points and no pieces give none.
            if (segments.Count > 0)
            {
                vertices.Add(new Grasshopper.Kernel.Types.GH_Point(segments[0].PointAtStart()));
            }

            for (int i = 0; i < segments.Count; ++i)
            {
                vertices.Add(new Grasshopper.Kernel.Types.GH_Point(segments[i].PointAtEnd()));
            }

            DA.SetDataList(0, segments);
            DA.SetDataList(1, vertices);
        }

        /// <summary>
        /// Appends pieces of crv to L. Returns false only for null input, a poly-curve whose
        /// segment list is null or empty, or a curve with no NURBS form.
        /// </summary>
        protected bool CurveSegments(List<OnCurve> L, IOnCurve crv, bool Recursive)
        {
            if(null == crv)
            {
                return false;
            }

            if (crv.IsKindOf(OnPolyCurve.m_ON_PolyCurve_class_id))
            {
                IOnPolyCurve polycurve = OnPolyCurve.ConstCast(crv);
                IOnCurve[] segments = polycurve.SegmentCurves();
                if (null == segments)
                {
                    return false;
                }

                if (0 == segments.Length)
                {
                    return false;
                }
                else if (Recursive)
                {
                    // Each segment is split again, so a poly-curve nested inside another ends up
                    // as its atomic pieces.
                    foreach (IOnCurve crvLnSeg in segments)
                        CurveSegments(L, crvLnSeg, true);
                }
                else
                {
                    // Without recursion, each segment is copied whole, even one that is itself a
                    // poly-curve.
                    foreach (IOnCurve crvLnSeg in segments)
                        L.Add(crvLnSeg.DuplicateCurve());
                }
                return true;
            }

            if (crv.IsKindOf(OnPolylineCurve.m_ON_PolylineCurve_class_id))
            {
                IOnPolylineCurve polyline = OnPolylineCurve.ConstCast(crv);
                // Adds one line per pair of neighbouring points, so a polyline of 4 points gives 3
                // lines.
                for (int i = 0; i < polyline.m_pline.Count() - 1; ++i)
                {
                    L.Add(new OnLineCurve(polyline.m_pline[i], polyline.m_pline[i + 1]));
                }
                return true;
            }


            ArrayOn3dPoint points = new ArrayOn3dPoint();
            // Curves of other types that are still straight-sided are turned into lines the same
            // way.
            if (0 < crv.IsPolyline(points))
            {
                for (int i = 0; i < points.Count() - 1; ++i)
                {
                    L.Add(new OnLineCurve(points[i], points[i + 1]));
                }
                return true;
            }

            OnNurbsCurve nurbs = crv.NurbsCurve();

            if (null == nurbs)
            {
                return false;
            }
            else
            {
                double start = nurbs.Domain().Min();
                double end = nurbs.Domain().Max();

                double t = start;
                // Counts are taken relative to L's size on entry, because L may already hold
                // pieces from earlier segments.
                int cnt = L.Count;

                // Splits only at C1 breaks (kinks and gaps); tangent-continuous spans stay whole.
                while (nurbs.GetNextDiscontinuity(IOn.continuity.C1_continuous, start, end, ref t))
                {
                    OnInterval domain = new OnInterval(start, t);
                    // Spans shorter than 1e-10 in parameter are skipped, such as two breaks at the
                    // same place, and the start moves past them.
                    if (domain.Length() < 1e-10)
                    {
                        start = t;
                        continue;
                    }

                    // Each piece is trimmed from a fresh copy of the whole NURBS curve, and
                    // invalid pieces are dropped.
                    OnNurbsCurve crvseg = new OnNurbsCurve(nurbs);
                    crvseg.Trim(domain);
                    if (crvseg.IsValid())
                    {
                        L.Add(crvseg);
                    }
                    start = t;
                }

                // The rest after the last break is added only if interior pieces were found. For a
                // domain [0,3] with kinks at 1 and 2, this adds [2,3] after [0,1] and [1,2].
                if (L.Count > cnt && end - start >= 1e-10)
                {
                    OnNurbsCurve tail = new OnNurbsCurve(nurbs);
                    tail.Trim(new OnInterval(start, end));
                    if (tail.IsValid())
                    {
                        L.Add(tail);
                    }
                }

                // Either no break was found or every trimmed piece was invalid, so the unsplit
                // NURBS curve becomes the only piece.
                if (L.Count == cnt)
                {
                    L.Add(nurbs);
                }
                return true;
            }
        }
    }
}
