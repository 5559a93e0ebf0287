using System;
using System.Collections.Generic;
using GH_IO.Serialization;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using RMA.OpenNURBS;
using RMA.Rhino;

namespace CurveComponents
{
  /// <summary>
  /// Grasshopper component that rounds the tangent-discontinuous corners of one curve, leaving each
  /// fillet the given distance from its corner along both adjoining segments.
  /// </summary>
  public class Component_FilletCornersDistance : GH_Component
  {
    /// <summary>
    /// Initializes a new instance of the Component_FilletCornersDistance class.
    /// </summary>
    public Component_FilletCornersDistance()
      : base("Fillet Distance", "Fillet", "Fillet the sharp corners of a curve by distance.", "Curve", "Util")
    {
    }

    // ***
    // Reflection overrides
    // ***

    public override Guid ComponentGuid
    {
      // This GUID identifies the component in saved definitions, so changing it breaks files that
      // already use it.
      get { return new Guid("{6FB21315-A032-400e-A80F-248687F5507F}"); }
    }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.Register_CurveParam("Curve", "C", "Curve to fillet", false);
      pManager.Register_DoubleParam("Distance", "D", "Distance from corner of fillet start", false);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.Register_CurveParam("Curve", "C", "Curve with filleted corners");
    }

    protected override string HelpDescription
    {
      get
      {
        return Description + " Distance is measured from the tangent discontinuities along the curve."
        + " Since it is highly unlikely that 3D curves have coplanar segments a given distance from the corners,"
        + " fillet segments will be composed of Bi-Arcs rather than single arcs.";
      }
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      // Validate the results.
      GH_Curve iCrv = null;
      GH_Number iDist = null;
      if (!DA.GetData<GH_Curve>(0, out iCrv)) return;
      if (!DA.GetData<GH_Number>(1, out iDist)) return;
      // Every early return here leaves the output unset for this iteration.
      if (!iCrv.IsValid) return;

      // Zero is a valid value for both fillet styles. Useful for allowing a slider drive if the world revolves around you.
      if (iDist.Value == 0.0)
      {
        // A zero distance passes the input curve through unchanged, so a slider can reach zero
        // without raising a warning.
        DA.SetData(0, iCrv);
        return;
      }

      // This is more practical to say, as nothing bad happens at zero.
      // But a negative distance is still a bad thing.
      if (iDist.Value < 0)
      {
        // The input is still passed through so downstream components keep receiving geometry
        // alongside the warning.
        DA.SetData(0, iCrv);
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Distance must be larger than or equal to zero");
        return;
      }

      // Cache the operand.
      ArrayOn3dPoint testPoints = new ArrayOn3dPoint();
      OnCurve filletedCrv = null;

      // Test for polylines first. If so there are explicit lines existant at the segments deriving the polyline.
      if (iCrv.Curve.IsPolyline(testPoints) > 0)
      {
        // Now we can derive the polyline corners.
        filletedCrv = FilletPolylineCorners(testPoints, iDist.Value);
      }
      // If it's not a polyline, it's contains all the mess of a spline.
      else
      {
        filletedCrv = FilletCurveCorners(iCrv.Curve, iDist.Value);
      }

      // Make sure we returned a curve.
      if (filletedCrv == null)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Fillet operation did not return a valid curve");
        return;
      }

      // Return the parameters of the polyline with fillets at the corners.
      DA.SetData(0, filletedCrv);
    }

    // ***
    // Solve Instances as valued by the polyline interpretation. 
    // No Biarc operator here, it creates explicit arcs that represent the 'C1' continuous transition between arc and line.
    // ***
    public static OnPolyCurve FilletPolylineCorners(ArrayOn3dPoint p, double distance)
    {
      // Determine if the first and last points are coincident.
      bool closed = p.First().DistanceTo(p.Last()) < (GH_Component.DocumentTolerance() * 0.001);
      OnPolyCurve fillet = new OnPolyCurve();

      // Joining conditions to see if the array loops in on itself.
      if (closed)
      {
        // Solve for an arc segment using the last two points of the array as segment 'A' and the second point as segment 'C'.
        OnArc arc = FilletSegments(p[p.Count() - 2], p[0], p[1], distance);
        if (arc != null)
        {
          // Fillet possible.
          fillet.Append(new OnArcCurve(arc));
        }
      }

      // Gaps at or below this distance are treated as joined, and no connecting line is added.
      double distTol = OnUtil.On_ZERO_TOLERANCE;
      // Only interior points are corners, so a two-point polyline gets no arcs and only the
      // closing or trailing line.
      for (int i = 1; i < p.Count() - 1; i++)
      {
        OnArc arc = FilletSegments(p[i - 1], p[i], p[i + 1], distance);
        if (arc != null)
        {
          // Match any previous location.
          if (fillet.Count() == 0)
          {
            // Create a linear run in if the path doesn't start at the first corner.
            if (p[0].DistanceTo(arc.StartPoint()) > distTol)
            {
              fillet.Append(new OnLineCurve(p[0], arc.StartPoint()));
            }
            fillet.AppendAndMatch(new OnArcCurve(arc));
          }
          else
          {
            // Create a line segment between the previous segment in the poly curve and the start of the arc.
            // Determine if a line segment is needed. Is there a gap?
            if (fillet.PointAtEnd().DistanceTo(arc.StartPoint()) > distTol)
            {
              fillet.Append(new OnLineCurve(fillet.PointAtEnd(), arc.StartPoint()));
            }
            fillet.AppendAndMatch(new OnArcCurve(arc));
          }
        }
      }

      // Match the last point.
      if (closed)
      {
        // Create a line segment between the previous segment in the poly curve and the start of the arc.
        // Determine if a line segment is needed. Is there a gap?
        if (fillet.PointAtEnd().DistanceTo(fillet.PointAtStart()) > distTol)
        {
          fillet.Append(new OnLineCurve(fillet.PointAtEnd(), fillet.PointAtStart()));
        }
      }
      else
      {
        // Create a line segment between the last appended arc (or the first point, when there is
        // no arc) and the last point on the original array.
        On3dPoint end = fillet.Count() == 0 ? p[0] : fillet.PointAtEnd();
        if (end.DistanceTo(p.Last()) > distTol)
        {
          fillet.Append(new OnLineCurve(end, p.Last()));
        }
      }

      return fillet;
    }

    // ***
    // Solve a single arc fillet from three points and a distance.
    // ***
    private static OnArc FilletSegments(On3dPoint A, On3dPoint B, On3dPoint C, double distance)
    {
      // Check the distances between the curves.
      double t0 = A.DistanceTo(B);
      double t1 = B.DistanceTo(C);
      // Check for zero length segments.
      if (t0 == 0.0 || t1 == 0.0)
      {
        return null;
      }

      On3dVector v0 = A - B;
      On3dVector v1 = C - B;
      v0.Unitize();
      v1.Unitize();

      // Do not allow the fillets to cross.
      distance = Math.Min(distance, t0 * 0.50);
      distance = Math.Min(distance, t1 * 0.50);

      // The tangent points lie on the legs at the clamped distance from corner B. B - A is the
      // direction of travel into the corner.
      OnArc arc = Component_PolyArc.ARC_SED(B + (v0 * distance), B + (v1 * distance), B - A);
      return arc;
    }

    // ***
    // Solve Instance for a fillet curve in the more mathematical definition.
    // This curve is trimmed per the defined distance from tangent discontinuities.
    // Next two arcs are joined at the end of each trimmed segment to fillet the transition.
    // This method is a cobbled together craze not really applicable in many cases, but it works.
    // ***

    public static OnCurve FilletCurveCorners(IOnCurve c, double distance)
    {
      List<OnCurve> segments = CreateTrimmedSegments(c, distance);
      if (segments == null) { return c.DuplicateCurve(); }
      if (segments.Count == 0) { return c.DuplicateCurve(); }
      // With one section of an open curve there is no interior corner, so the trimmed section is
      // returned as it stands. A closed curve's one section gets the seam bridge below.
      if (segments.Count == 1 && !c.IsClosed()) { return segments[0]; }

      OnPolyCurve fillet = new OnPolyCurve();

      OnArc arc0, arc1;
      OnCurve crv;

      if (c.IsClosed())
      {
        // Behave to appropriately recognize the start of the curve.
        int cntEnd = segments.Count - 1;
        // For a closed curve the seam gap between the end of the last section and the start of the
        // first is bridged first. It uses the end tangent and the start tangent of those two
        // sections.
        if (BiArc.Solve(segments[cntEnd].PointAtEnd(), segments[cntEnd].TangentAt(segments[cntEnd].Domain().Max()),
                        segments[0].PointAtStart(), segments[0].TangentAt(segments[0].Domain().Min()),
                        out arc0, out arc1, out crv))
        {
          fillet.Append(crv);
        }
      }

      // The sections and bridges are appended alternately in curve order. AppendAndMatch pulls
      // each piece onto the end of the previous one.
      for (int i = 0; i < segments.Count - 1; i++)
      {
        fillet.AppendAndMatch(segments[i]);

        // Create a fillet between curves.
        if (BiArc.Solve(segments[i].PointAtEnd(), segments[i].TangentAt(segments[i].Domain().Max()),
                        segments[i + 1].PointAtStart(), segments[i + 1].TangentAt(segments[i + 1].Domain().Min()),
                        out arc0, out arc1, out crv))
        {
          fillet.AppendAndMatch(crv);
        }
        // If the biarc fails, just add a little line segment.
        else if (segments[i].PointAtEnd().DistanceTo(segments[i + 1].PointAtStart()) > OnUtil.On_ZERO_TOLERANCE)
        {
          fillet.AppendAndMatch(new OnLineCurve(segments[i].PointAtEnd(), segments[i + 1].PointAtStart()));
        }
      }
      // The last section is appended after the loop, because the loop only runs to Count-2 so that
      // it can look ahead at i+1.
      fillet.AppendAndMatch(segments[segments.Count - 1]);

      return fillet;
    }

    /// <summary>
    /// Returns the smooth sections of the curve, each trimmed by the distance at the ends that meet
    /// a corner.
    /// </summary>
    private static List<OnCurve> CreateTrimmedSegments(IOnCurve c, double distance)
    {
      List<OnCurve> segments = new List<OnCurve>();

      // Can't do periodic curves, they are fully continuous by definition.
      // Could be interpreted as specifically defined discontinuities, but not tonight
      if (c.IsPeriodic()) { segments.Add(c.DuplicateCurve()); return segments; }

      // Decompose the source curve into continuous-ish sections.
      AppendCurveSegments(c, ref segments);

      // Trim the Sections, start and/or end if allowed.
      for (int i = 0; i < segments.Count; i++)
      {
        bool start = true;
        bool end = true;

        // On an open curve, the free start and free end are not corners and keep their full
        // length.
        if (i == 0 && !c.IsClosed())
        {
          start = false;
        }

        if (i == segments.Count - 1 && !c.IsClosed())
        {
          end = false;
        }

        // TrimSegment changes the curve in place. Its failure result is ignored, so a section
        // shorter than the distance stays untrimmed.
        TrimSegment(segments[i], distance, start, end);
      }

      return segments;
    }

    // Recursive iteration to get subcurve segments.
    private static void AppendCurveSegments(IOnCurve c, ref List<OnCurve> segments)
    {
      // Check for an IOnPolyCurve object. If so, work each segment. Overkill for this sample, but just like the dog's dick.
      if (c.IsKindOf(OnPolyCurve.m_ON_PolyCurve_class_id))
      {
        IOnPolyCurve polyCrv = OnPolyCurve.ConstCast(c);
        for (int j = 0; j < polyCrv.Count(); j++)
        {
          AppendCurveSegments(polyCrv.SegmentCurve(j), ref segments);
        }
        return;
      }

      // Check for an IOnPolylineCurve object. If so, work each segment since it's just a special polycurve.
      else if (c.IsKindOf(OnPolylineCurve.m_ON_PolylineCurve_class_id))
      {
        IOnPolylineCurve polyLine = OnPolylineCurve.ConstCast(c);
        // The loop stops at Count-1 so that each pair of adjacent vertices gives one line piece.
        for (int j = 0; j < polyLine.m_pline.Count() - 1; j++)
        {
          segments.Add(new OnLineCurve(polyLine.m_pline[j], polyLine.m_pline[j + 1]));
        }
        return;
      }

      // Check for the odd duck, a polyline represented as a degree one nurbs.
      else if (c.IsKindOf(OnNurbsCurve.m_ON_NurbsCurve_class_id))
      {
        IOnNurbsCurve curve = OnNurbsCurve.ConstCast(c);
        // A degree-1 NURBS that tests as a polyline is rebuilt as a polyline curve, so each of its
        // edges becomes its own piece.
        if (curve.Degree() == 1)
        {
          // This isn't necessarily a refined polyline but it will still carry its duplicated control points.
          On3dPointArray testPoints = new On3dPointArray();
          if (curve.IsPolyline(testPoints) > 0)
          {
            OnPolylineCurve poly = new OnPolylineCurve(testPoints);
            AppendCurveSegments(poly, ref segments);
            return;
          }
        }
      }

      // Special handle for lines.
      if (c.IsKindOf(OnLineCurve.m_ON_LineCurve_class_id))
      {
        // Add the segment.
        segments.Add(c.DuplicateCurve());
      }

      // Special handle for Arcs.
      else if (c.IsKindOf(OnArcCurve.m_ON_ArcCurve_class_id))
      {
        // Add the segment.
        segments.Add(c.DuplicateCurve());
      }

      // Break the curve alldogwise.
      else
      {
        // Any other curve is cut at each C1 discontinuity across its domain. A smooth curve gives
        // one piece covering the whole domain.
        OnInterval range = c.Domain();
        double t0 = range[0], t1 = range[1];
        double t = t0;
        while (c.GetNextDiscontinuity(IOn.continuity.C1_locus_continuous, t0, t1, ref t))
        {
          // This skips zero-width pieces when a discontinuity falls at the current start.
          if (Math.Abs(t - t0) > 1.0e-32)
          {
            OnCurve fill = c.DuplicateCurve();
            fill.Trim(new OnInterval(t0, t));
            segments.Add(fill);
          }
          // The loop stops once the discontinuity reaches the domain end, so it cannot spin on the
          // last parameter.
          if (t1 - t < 1.0e-32)
            break;
          t0 = t;
        }
      }
    }

    /// <summary>
    /// Trims the distance off the start and/or the end by arc length. It returns false when the
    /// curve is not changed.
    /// </summary>
    private static bool TrimSegment(OnCurve c, double distance, bool start, bool end)
    {
      double d0 = c.Domain().Min();
      double d1 = c.Domain().Max();
      double length = 0.0;
      if (!c.GetLength(ref length)) return false;

      // Can't trim more than the length of the curve.
      if (distance > length) { return false; }

      // These are normalised arc-length fractions. For example, a length of 10 and a distance of 2
      // give s0 = 0.2 and s1 = 0.8.
      double s0 = distance / length;
      double s1 = (length - distance) / length;

      if (start)
        c.GetNormalizedArcLengthPoint(s0, ref d0);
      if (end)
        c.GetNormalizedArcLengthPoint(s1, ref d1);

      // Get rid of the 'thorn' in the Quadratic Thorn ISO of death.
      if (d0 >= d1)
      {
        // When the two trims cross, the curve collapses to a near-zero interval around the
        // midpoint parameter instead of an inverted interval.
        d0 = 0.50 * (d0 + d1);
        d1 = d0 + 1.0e-16;
      }

      // Get rid of the trivial trims.
      if (c.Domain().Min() == d0 && c.Domain().Max() == d1)
      {
        return false;
      }

      c.Trim(new OnInterval(d0, d1));
      return true;
    }

    protected override System.Drawing.Bitmap Internal_Icon_24x24
    {
      get { return Properties.Resources.Custom_24x24_FilletDistance; }
    }
  }
}
