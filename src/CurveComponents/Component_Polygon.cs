/*
 * Builds a regular polygon whose vertices lie on a circle of the given radius, optionally with
 * rounded corners, as a Grasshopper component. SolveInstance validates the plane, radius, side
 * count and fillet radius. It then has RoundedPolygon build the outline centred on the world
 * origin in the XY plane, maps the outline onto the input plane, and reports its length.
 */
using System;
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
    public class Component_Polygon : GH_Component
    {
        public Component_Polygon()
            : base("Polygon", "Polygon",
                "Create a polygon with optional round edges.",
                "Curve", "Primitive")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.Register_PlaneParam("Plane", "P", "Polygon base plane", new OnPlane(OnPlane.World_xy), false);
            pManager.Register_DoubleParam("Radius", "R", "Radius of polygon (distance from center to tip).", 3.0, false);
            pManager.Register_IntegerParam("Segments", "S", "Number of segments", 6, false);
            pManager.Register_DoubleParam("Fillet Radius", "Rf", "Polygon corner fillet radius", 0.0, false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_CurveParam("Polygon", "P", "Polygon");
            pManager.Register_DoubleParam("Length", "L", "Length of polygon curve");
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Plane gh_plane = null;
            if (!DA.GetData(0, out gh_plane)) return;

            double radius = 0;
            if (!DA.GetData(1, out radius)) return;

            int sides = 0;
            if (!DA.GetData(2, out sides)) return;

            double fillet_radius = 0;
            if (!DA.GetData(3, out fillet_radius)) return;

            //bad inputs
            if (!gh_plane.IsValid) return;
            if (Double.IsNaN(radius)) return;
            if (Double.IsNaN(fillet_radius)) return;
            // Fewer than three sides cannot enclose an area, so the solve stops with a warning.
            if (sides < 3) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Polygon must have at least 3 sides"); return; }
            if (Math.Abs(radius) < OnUtil.On_ZERO_TOLERANCE) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Polygon span cannot be zero"); return; }

            //create polygon in world xy, then move to gh_plane
            OnCurve polygon = RoundedPolygon(radius, sides, fillet_radius);
            if (polygon == null) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Rectangle construction failed"); return; }
            OnXform xform = new OnXform();
            // Changing basis from World XY to the input plane puts the outline's centre on the
            // plane origin and lays its X and Y directions along the plane axes.
            xform.ChangeBasis(gh_plane, OnPlane.World_xy);
            polygon.Transform(xform);

            double length = 0;
            polygon.GetLength(ref length);

            DA.SetData(0, polygon);
            DA.SetData(1, length);
        }

        private OnCurve RoundedPolygon(double span, int sides, double r)
        {
            // Vertex k sits at angle k·angle_increment on a circle of radius span, so each edge is
            // the chord 2·span·sin(increment/2). A hexagon with span 3 has edges of length 3.
            double angle_increment = 2 * Math.PI / sides;
            double edge_length = 2 * span * Math.Sin(0.5 * angle_increment);
            // The interior angle is π minus the increment, so the distance from a corner to each
            // tangent point is r·tan(increment/2). For the hexagon with r = 1 this is about 0.577.
            double tanDivide = Math.Tan(0.5 * angle_increment) * r;

            tanDivide = Math.Max(tanDivide, 0);
            // Clamping to half an edge keeps adjacent fillets from overlapping, which shrinks the
            // effective radius when r is large.
            tanDivide = Math.Min(tanDivide, 0.5 * edge_length);
            double arc_length = tanDivide;

            OnPolyCurve polyline = new OnPolyCurve();
            // The 0.1-increment margin keeps rounding error in the accumulated angle from adding a
            // pass, so the loop runs once per side.
            for (double angle = 0; angle < 2 * Math.PI - 0.1 * angle_increment; angle += angle_increment)
            {
                On3dPoint A = new On3dPoint(span * Math.Cos(angle + 0 * angle_increment), span * Math.Sin(angle + 0 * angle_increment), 0);
                On3dPoint B = new On3dPoint(span * Math.Cos(angle + 1 * angle_increment), span * Math.Sin(angle + 1 * angle_increment), 0);

                if (r <= 0)
                {
                    polyline.AppendAndMatch(new OnLineCurve(A, B));
                    continue;
                }

                On3dPoint C = new On3dPoint(span * Math.Cos(angle + 2 * angle_increment), span * Math.Sin(angle + 2 * angle_increment), 0);

                On3dVector AB = B - A;
                On3dVector BC = C - B;
                AB.Unitize(); BC.Unitize();

                // X and Y are the edge AB shortened by the tangent distance at both ends, and Z is
                // the matching point on the next edge BC. The arc from Y, tangent to AB, to Z
                // rounds corner B. The last pass's Z lands on the first pass's X, which closes the
                // outline.
                On3dPoint X = A + AB * arc_length;
                On3dPoint Y = B - AB * arc_length;
                On3dPoint Z = B + BC * arc_length;

                // When the tangent distance is clamped to half an edge, X and Y meet at the
                // midpoint and the straight part is skipped.
                if (X.DistanceTo(Y) != 0) polyline.AppendAndMatch(new OnLineCurve(X, Y));
                OnArc arc = new OnArc();
                arc.Create(Y, AB, Z);
                polyline.AppendAndMatch(new OnArcCurve(arc));
            }
            return polyline;
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{845527A6-5CEA-4ae9-A667-96AE1667A4E8}"); }
        }

        protected override System.Drawing.Bitmap Internal_Icon_24x24
        {
            get
            {
                return Properties.Resources.Custom_24x24_Polygon;
            }
        }
    }
}
