/*
 * Rounds the corners of a curve with arcs of a given radius, as a Grasshopper component.
 * SolveInstance reads the curve and radius, then sends polylines to FilletPolylineCorners, which
 * rounds each vertex with FilletSegments and joins the arcs with straight lines. Any other curve
 * goes to FilletCurveCorners, which cuts it into pieces at its C1 breaks with CreateCurveSegments,
 * asks Rhino for fillet points between neighbouring pieces in FilletArc, then trims the pieces and
 * splices arcs between them. Both paths build new curves and leave the input curve unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

using Grasshopper;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Data;
using Grasshopper.GUI.Gradient;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

using RMA.OpenNURBS;
using RMA.Rhino;
using System.Runtime.InteropServices;

namespace CurveComponents
{
    public class Component_FilletCorners : GH_Component
    {
        public Component_FilletCorners()
            : base("Fillet", "Fillet",
                "Fillet the sharp corners of a curve.",
                "Curve", "Util")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.Register_CurveParam("Curve", "C", "Curve to fillet", false);
            pManager.Register_DoubleParam("Radius", "R", "Radius of fillet", false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_CurveParam("Curve", "C", "Curve with filleted corners");
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // If either input is missing, the solve stops with no output.
            GH_Curve gh_curve = null; if (!DA.GetData(0, out gh_curve)) return;
            GH_Number gh_radius = null; if (!DA.GetData(1, out gh_radius)) return;

            if (!gh_curve.IsValid) return;
            // A zero radius leaves nothing to round, so the input passes through unchanged. A
            // negative radius also passes the input through, but flags an error.
            if (gh_radius.Value == 0) { DA.SetData(0, gh_curve); return; }
            if (gh_radius.Value < 0) { DA.SetData(0, gh_curve); AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Radius must be larger than or equal to zero"); return; }

            IOnCurve crv = gh_curve.Curve;
            OnCurve filleted_curve = null;

            ArrayOn3dPoint polyline_points = new ArrayOn3dPoint();
            // IsPolyline fills polyline_points with the vertices and returns their count, so any
            // positive result takes the vertex-based path.
            if (crv.IsPolyline(polyline_points) > 0)
            {
                filleted_curve = FilletPolylineCorners(polyline_points, gh_radius.Value);
            }
            else
            {
                filleted_curve = FilletCurveCorners(crv, gh_radius.Value);
            }
            if (filleted_curve == null) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Fillet operation did not return a valid curve"); return; }
            DA.SetData(0, filleted_curve);
        }

        public static OnPolyCurve FilletPolylineCorners(ArrayOn3dPoint p, double radius)
        {
            // The closure test uses a thousandth of the document tolerance, so only endpoints that
            // nearly coincide count as closed. A closed point list repeats its first point at the
            // end.
            double tolerance = 0.001 * GH_Component.DocumentTolerance();
            bool closed = (p.First().DistanceTo(p.Last()) < tolerance);
            OnPolyCurve curve = new OnPolyCurve();

            OnArc arc;
            if (closed)
            {
                // In a closed list the last entry duplicates p[0], so the corner at p[0] uses
                // p[Count-2] as its predecessor. This arc is appended first, so the curve starts
                // on it.
                arc = FilletSegments(p[p.Count() - 2], p[0], p[1], radius);
                if (arc != null) curve.Append(new OnArcCurve(arc));
            }

            double zero_tolerance = OnUtil.On_ZERO_TOLERANCE;
            // Each interior vertex p[1]..p[Count-2] gets an arc. A straight line bridges from the
            // current end, or from p[0] for the first arc of an open list, to the arc start,
            // unless the gap is below zero tolerance.
            for (int i = 1; i < p.Count() - 1; i++)
            {
                arc = FilletSegments(p[i - 1], p[i], p[i + 1], radius);
                if (arc != null)
                {
                    if (curve.Count() == 0)
                    {
                        if (p[0].DistanceTo(arc.StartPoint()) > zero_tolerance) curve.Append(new OnLineCurve(p[0], arc.StartPoint()));
                        curve.AppendAndMatch(new OnArcCurve(arc));
                    }
                    else
                    {
                        if (curve.PointAtEnd().DistanceTo(arc.StartPoint()) > zero_tolerance) curve.Append(new OnLineCurve(curve.PointAtEnd(), arc.StartPoint()));
                        curve.AppendAndMatch(new OnArcCurve(arc));
                    }
                }
            }

            if (closed)
            {
                // The closing line runs from the last arc's end back to the start of the p[0] arc,
                // which completes the loop.
                if (curve.PointAtEnd().DistanceTo(curve.PointAtStart()) > zero_tolerance)
                {
                    curve.Append(new OnLineCurve(curve.PointAtEnd(), curve.PointAtStart()));
                }
            }
            else
            {
                // With no fillet arc the line runs from p[0].
                On3dPoint end = curve.Count() == 0 ? p[0] : curve.PointAtEnd();
                // An open list ends with a line to its last point, unless the last arc already
                // ends there.
                if (end.DistanceTo(p.Last()) > zero_tolerance)
                {
                    curve.Append(new OnLineCurve(end, p.Last()));
                }
            }

            return curve;
        }

        static private OnArc FilletSegments(On3dPoint A, On3dPoint B, On3dPoint C, double radius)
        {
            double ba = A.DistanceTo(B);
            double bc = B.DistanceTo(C);
            // Coincident neighbours give a zero-length leg with no direction, so no fillet is made
            // there.
            if (ba == 0 || bc == 0) return null;

            On3dVector BA = A - B;
            On3dVector BC = C - B;
            BA.Unitize();
            BC.Unitize();
            double angle = UnitVectorAngle(BA, BC);
            // tan is the distance from B to each tangent point, radius / tan(angle/2). For a right
            // angle with radius 2, tan(45°) = 1, so both tangent points lie 2 units from B.
            double tan = radius / Math.Tan(0.5 * angle);

            //if fillet radius is too thick, shrink until it fits
            if (tan > 0.5 * ba)
            {
                // The tangent distance is capped at half of each leg, so fillets at both ends of a
                // shared leg cannot overlap. For example, radius 2 at a right angle on a leg of
                // length 2 gives tan 2, which is cut to 1, so the tangent point sits at the leg
                // midpoint.
                radius = radius * (0.5 * ba) / tan;
                tan = 0.5 * ba;
            }
            if (tan > 0.5 * bc)
            {
                radius = radius * (0.5 * bc) / tan;
                tan = 0.5 * bc;
            }

            // The two tangent points and the incoming leg direction B - A are passed to
            // Component_PolyArc.ARC_SED.
            OnArc arc = Component_PolyArc.ARC_SED(B + BA * tan, B + BC * tan, B - A);
            return arc;
        }
        static private double UnitVectorAngle(On3dVector BA, On3dVector BC)
        {
            // The chord between two unit vectors is 2·sin(θ/2), so θ = 2·asin(d/2). Perpendicular
            // vectors give d = √2, asin(0.707) = π/4 and θ = π/2.
            double d = (BA.x - BC.x) * (BA.x - BC.x) + (BA.y - BC.y) * (BA.y - BC.y) + (BA.z - BC.z) * (BA.z - BC.z);
            d = Math.Sqrt(d);
            return 2 * Math.Asin(0.5 * d);
        }

        public static OnCurve FilletCurveCorners(IOnCurve c, double radius)
        {
            // A periodic curve has no seam corner to split at, so a copy is returned unrounded.
            if (c.IsPeriodic()) return c.DuplicateCurve();

            List<OnCurve> segments = CreateCurveSegments(c);
            if (segments == null) return c.DuplicateCurve();
            if (segments.Count == 0) return c.DuplicateCurve();

            OnPolyCurve new_crv = new OnPolyCurve();
            int n = segments.Count - 1;

            //is closed but not periodic
            if (c.IsClosed() && (segments.Count > 1))
            {
                OnArc arc = null;
                double tA, tB;
                // For a closed curve, the seam corner between the last and first pieces is rounded
                // first. Its arc opens the new curve, and both pieces are trimmed back to the
                // fillet points so later appends meet the arc.
                if (FilletArc(segments[n], segments[0], radius, out tA, out tB, out arc))
                {
                    new_crv.Append(new OnArcCurve(arc));

                    segments[n].Trim(new OnInterval(segments[n].Domain().Min(), tA));
                    segments[0].Trim(new OnInterval(tB, segments[0].Domain().Max()));
                }
            }

            // Piece i is trimmed at its end and appended, followed by the arc. Piece j only loses
            // its start here; it is appended on the next pass, where its end may be trimmed too.
            // If no fillet is found, the piece goes in with its end untrimmed and the corner stays
            // sharp.
            for (int i = 0; i < segments.Count - 1; i++)
            {
                int j = i + 1;
                OnArc arc = null;
                double tA, tB;
                if (FilletArc(segments[i], segments[j], radius, out tA, out tB, out arc))
                {
                    segments[i].Trim(new OnInterval(segments[i].Domain().Min(), tA));
                    segments[j].Trim(new OnInterval(tB, segments[j].Domain().Max()));

                    new_crv.AppendAndMatch(segments[i]);
                    new_crv.AppendAndMatch(new OnArcCurve(arc));
                }
                else 
                {
                    new_crv.AppendAndMatch(segments[i]);
                }
            }
            // The loop never appends the last piece, so it is added here. A curve with a single
            // piece comes back as that one piece.
            new_crv.AppendAndMatch(segments[n]);

            return new_crv;
        }
        private static List<OnCurve> CreateCurveSegments(IOnCurve c)
        {
            List<OnCurve> segments = new List<OnCurve>();
            double t0 = c.Domain().Min();
            double t1 = c.Domain().Max();
            // The search starts at the domain start. Each C1 break found cuts a copy of the curve
            // to [t0, t] and moves t0 forward. When no break remains, the rest from t to the
            // domain end is kept only if it is longer than zero tolerance, so a curve without
            // breaks yields one copy of itself.
            double t = t0;
            OnCurve k = null;
            while (true)
            {
                if (!c.GetNextDiscontinuity(IOn.continuity.C1_continuous, t0, t1, ref t))
                {
                    if (t1 > t + OnUtil.On_ZERO_TOLERANCE)
                    {
                        k = c.DuplicateCurve();
                        k.Trim(new OnInterval(t, t1));
                        segments.Add(k);
                    }
                    break;
                }
                else
                {
                    k = c.DuplicateCurve();
                    k.Trim(new OnInterval(t0, t));
                    segments.Add(k);
                    t0 = t;
                }
            }
            return segments;
        }
        private static bool FilletArc(IOnCurve A, IOnCurve B, double radius, out double tA, out double tB, out OnArc arc)
        {
            OnPlane plane = new OnPlane();
            double tA0 = 0; double tb0 = 0;  arc = null;
            // The fillet-point search is seeded at the end of A and the start of B, where the two
            // pieces meet in this use. On failure, both parameters are NaN and false is returned.
            if (!RhUtil.RhinoGetFilletPoints(A, B, radius, A.Domain().Max(), B.Domain().Min(), ref tA0, ref tb0, ref plane))
            {
                tA = double.NaN; tB = double.NaN; return false;
            }
            tA = tA0; tB = tb0;

            // The arc is defined by the fillet point on each piece and by A's tangent at tA.
            On3dVector T = A.TangentAt(tA);
            On3dPoint pA = A.PointAt(tA);
            On3dPoint pB = B.PointAt(tB);
            arc = Component_PolyArc.ARC_SED(pA, pB, T);
            if (arc == null) return false;
            return true;
        }

        public override Guid ComponentGuid
        {
            // Grasshopper identifies the component in saved definitions by this GUID, so it must
            // stay fixed.
            get { return new Guid("{2F407944-81C3-4062-A485-276454EC4B8C}"); }
        }

        protected override System.Drawing.Bitmap Internal_Icon_24x24
        {
            get
            {
                return Properties.Resources.Custom_24x24_FilletCorners;
            }
        }
    }
}
