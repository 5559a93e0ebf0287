/*
 * Drives curve-building and curve-analysis objects through definition lines and checks the exact
 * output strings that `Host.Has` finds. Each test runs its lines in one `Host.Run` call, so later
 * lines can read an earlier object's outputs by name, as in `C=cu.C`. The tests from
 * `ArcLengthParameterOnUnevenSpeed` on pin the underlying rules: arc-length parameters, closest
 * points, kink splitting, parameter preservation, interpolation and seam smoothness.
 */
using System.Collections.Generic;
using Xunit;

namespace Tests
{
  /// <summary>Curves and analysis, through the components; then the rules they rest on.</summary>
  public class CurveTests
  {
    /// <summary>
    /// Each consecutive pair of Pts lies sqrt(5) = 2.2361 apart, so chord-length parameters run 0,
    /// 2.2361, 4.4721, 6.7082. Closing back to the origin adds 5, which gives the periodic domain
    /// end of 11.7082.
    /// </summary>
    const string Pts = "V=0,0,0;1,2,0;3,1,0;4,3,0", Cps = "V=0,0,0;1,1,0;2,0,0;3,1,0";
    /// <summary>
    /// Line is 10 long with domain 0 to 10, so a parameter equals the distance along it. Circle has
    /// radius 2, so its length is 4 pi = 12.5664 and its domain is 0 to 2 pi.
    /// </summary>
    const string Line = "ln = Component_Line A=0,0,0 B=10,0,0", Circle = "cir = Component_CircleCNR C=0,0,0 R=2";


    [Fact]
    public void Curve()
    {
      // Cps has four control points, so degree 12 cannot be built and gives a warning. Both the
      // P=true curve and the default-degree curve expect a 0 to 1 domain.
      Host.Has(Host.Run("cu = Component_Curve " + Cps + " D=3", "cp = Component_Curve " + Cps + " P=true",
          "cl = Component_Closed C=cp.C", "bad = Component_Curve " + Cps + " D=12"),
        "cu.C = nurbs (0,0,0) to (3,1,0) length 3.2683 domain 0 to 1", "cu.L = 3.2683", "cu.D = 0 to 1",
        "cl.C = true", "cl.P = true", "bad warning: Invalid curve degree (12)");
    }

    [Fact]
    public void BezierSpan()
    {
      // The span arrives at B along Bt: the handles (0,1,0) and (3,-1,0) make an S.
      Host.Has(Host.Run("bz = Component_BezierSpan A=0,0,0 At=0,1,0 B=3,0,0 Bt=0,1,0", "e = Component_EvaluateCurve C=bz.C t=1"),
        "bz.C = nurbs (0,0,0) to (3,0,0) length 3.4215 domain 0 to 1", "bz.D = 0 to 1", "e.T = (0,1,0)");
    }

    [Fact]
    public void Interpolate()
    {
      // A single vertex is too few to interpolate. The open domain 0 to 6.7082 and the periodic
      // domain 0 to 11.7082 are the chord sums traced at Pts.
      Host.Has(Host.Run("ic = Component_InterpCurve " + Pts, "icp = Component_InterpCurve " + Pts + " P=true",
          "cl = Component_Closed C=icp.C", "bad = Component_InterpCurve V=0,0,0"),
        "ic.C = nurbs (0,0,0) to (4,3,0) length 7.5387 domain 0 to 6.7082",
        "icp.C = nurbs (0,0,0) to (0,0,0) length 12.3788 domain 0 to 11.7082 closed", "cl.P = true",
        "bad warning: Insufficient vertices for a curve");
    }

    [Fact]
    public void KinkyCurve()
    {
      // With A=0.3 the small bend at (1,0.1,0) stays smooth and the right angle at (2,0,0) becomes
      // a kink, so the curve explodes into two pieces.
      Host.Has(Host.Run("kc = Component_KinkyCurve V=0,0,0;1,0.1,0;2,0,0;2,1,0;2.1,2,0 A=0.3", "ex = Component_ExplodeCurve C=kc.C"),
        "kc.C = poly (0,0,0) to (2.1,2,0) length 4.0191 domain 0 to 4.015", "ex.V = (0,0,0); (2,0,0); (2.1,2,0)");
    }

    [Fact]
    public void SubCurve()
    {
      // The interval 0.5 to 2 is clipped to the domain end 1. The reversed interval 0.5 to -1
      // still yields the forward piece 0 to 0.5, and both halves measure 1.6341.
      Host.Has(Host.Run("cu = Component_Curve " + Cps, "s = Component_SubCurve C=cu.C D=0.5/2", "r = Component_SubCurve C=cu.C D=0.5/-1"),
        "s.C = nurbs (1.5,0.5,0) to (3,1,0) length 1.6341 domain 0.5 to 1", "r.C = nurbs (0,0,0) to (1.5,0.5,0) length 1.6341 domain 0 to 0.5");
    }

    [Fact]
    public void EndPointsClosedDomain()
    {
      // A circle starts and ends at (2,0,0). The closed polyline reports closed but not periodic,
      // while the circle reports both.
      Host.Has(Host.Run("cu = Component_Curve " + Cps, "cp = Component_Curve " + Cps + " P=true", Circle,
          "pl = Component_Polyline V=0,0,0;1,0,0;1,1,0 C=true", "ep = Component_EndPoints C=cu.C;cir.C",
          "cl = Component_Closed C=cu.C;cp.C;pl.Pl;cir.C", "d = Component_CurveDomain_OBSOLETE C=cu.C;cir.C"),
        "ep.S = (0,0,0); (2,0,0)", "ep.E = (3,1,0); (2,0,0)", "cl.C = false; true; true; true", "cl.P = false; true; false; true",
        "d.D = 0 to 1; 0 to 6.2832");
    }

    [Fact]
    public void ControlPoints()
    {
      // A rational circle uses nine control points around a square of half-side 2. Corner weights
      // are sqrt(2)/2 = 0.7071, and the last point repeats the first.
      Host.Has(Host.Run(Circle, "cp = Component_ControlPoints C=cir.C"),
        "cp.P = (2,0,0); (2,2,0); (0,2,0); (-2,2,0); (-2,0,0); (-2,-2,0); (0,-2,0); (2,-2,0); (2,0,0)",
        "cp.W = 1; 0.7071; 1; 0.7071; 1; 0.7071; 1; 0.7071; 1");
    }

    [Fact]
    public void EvaluateCurve()
    {
      // On the 10-long line t=12 still evaluates to (12,0,0) but warns. On the circle, t close to
      // pi/2 gives (0,2,0) with tangent (-1,0,0). The obsolete warning's text ends without a full
      // stop and must match exactly.
      Host.Has(Host.Run(Line, Circle, "ev = Component_EvaluateCurve C=ln.L t=3;12", "eo = Component_EvaluateCurve_OBSOLETE C=cir.C t=1.5707963;7"),
        "ev.P = (3,0,0); (12,0,0)", "ev.T = (1,0,0); (1,0,0)", "ev.L = 3; 12",
        "ev warning: Parameter is outside the curve domain, results may be unpredictable.",
        "eo.P = (0,2,0); (1.5078,1.314,0)", "eo.T = (-1,0,0); (-0.657,0.7539,0)",
        "eo warning: Parameter is outside the curve domain, results may be unpredictable");
    }

    [Fact]
    public void EvaluateLength()
    {
      // Normalized 0.25 of length 10 is 2.5, and since Line's parameter equals its length, t is
      // 2.5 too. A normalized 1.5 exceeds one and warns.
      Host.Has(Host.Run(Line, "a = Component_ArcLengthPoint C=ln.L L=0.25 N=true", "b = Component_ArcLengthPoint C=ln.L L=5 N=false",
          "c = Component_ArcLengthPoint C=ln.L L=1.5"),
        "a.P = (2.5,0,0)", "a.T = (1,0,0)", "a.t = 2.5", "b.P = (5,0,0)", "c warning: Normalized length cannot be larger than one.");
    }

    [Fact]
    public void CurveClosestPoint()
    {
      // The foot of (5,3,0) on the x-axis line is (5,0,0), at parameter 5 and distance 3.
      Host.Has(Host.Run(Line, "cp = Component_CurveClosestPoint P=5,3,0 C=ln.L"), "cp.P = (5,0,0)", "cp.t = 5", "cp.D = 3");
    }

    [Fact]
    public void Curvature()
    {
      // On a radius-2 circle at (2,0,0) the curvature vector points to the centre with size 1/2. A
      // line has infinite curvature, so the reported "circle" is a 200-long line centred on the
      // point at t=5.
      Host.Has(Host.Run(Circle, Line, "k = Component_CurveCurvature C=cir.C t=0", "l = Component_CurveCurvature C=ln.L t=5"),
        "k.K = (-0.5,0,0)", "k.C = circle c(0,0,0) r2 at (2,0,0) length 12.5664 domain 0 to 6.2832 closed",
        "l warning: Curvature is infinite at: 5", "l.C = line (-95,0,0) to (105,0,0) length 200 domain 0 to 200");
    }

    [Fact]
    public void Planar()
    {
      // Curve b lifts one control point to z=1, so it cannot lie in a plane.
      List<string> o = Host.Run("a = Component_Curve " + Cps, "b = Component_Curve V=0,0,0;1,1,0;2,0,1;3,1,0",
        "pa = Component_Planar C=a.C", "pb = Component_Planar C=b.C");
      // The fitted plane's origin (1.5,0.5,0) equals the mean of the four Cps points. The
      // non-planar curve reports a deviation of 0.2144.
      Host.Has(o, "pa.P = true", "pa.P = plane o(1.5,0.5,0) x(1,0,0) y(0,1,0)", "pa.D = 0", "pb.P = false", "pb.D = 0.2144");
    }

    [Fact]
    public void Explode()
    {
      // The 3 by 2 rectangle with radius 0.5 explodes to 8 segment ends plus the repeated start, 9
      // vertices. A SubCurve over 0 to 5, clipped to the whole domain, still splits at the kink.
      Host.Has(Host.Run("pl = Component_Polyline V=0,0,0;1,0,0;1,1,0;0,1,0", "e = Component_ExplodeCurve C=pl.Pl",
          "r = Component_Rectangle X=3 Y=2 R=0.5", "f = Component_ExplodeCurve C=r.R R=false",
          "kc = Component_KinkyCurve V=0,0,0;1,0.1,0;2,0,0;2,1,0;2.1,2,0 A=0.3", "n = Component_SubCurve C=kc.C D=0/5", "g = Component_ExplodeCurve C=n.C"),
        "e.S = line (0,0,0) to (1,0,0) length 1 domain 0 to 1; line (1,0,0) to (1,1,0) length 1 domain 0 to 1; line (1,1,0) to (0,1,0) length 1 domain 0 to 1",
        "e.V = (0,0,0); (1,0,0); (1,1,0); (0,1,0)",
        "f.V = (-1,-1,0); (1,-1,0); (1.5,-0.5,0); (1.5,0.5,0); (1,1,0); (-1,1,0); (-1.5,0.5,0); (-1.5,-0.5,0); (-1,-1,0)",
        "g.V = (0,0,0); (2,0,0); (2.1,2,0)");
    }

    [Fact]
    public void Flip()
    {
      // Without a guide the line is reversed, and its domain becomes -10 to 0. A guide pointing
      // the same way leaves it unflipped (F false), while the opposite guide flips it.
      Host.Has(Host.Run(Line, "a = Component_FlipCurve C=ln.L", "b = Component_FlipCurve C=ln.L G=0,1,0/10,1,0", "c = Component_FlipCurve C=ln.L G=10,1,0/0,1,0"),
        "a.C = line (10,0,0) to (0,0,0) length 10 domain -10 to 0", "a.F = true",
        "b.C = line (0,0,0) to (10,0,0) length 10 domain 0 to 10", "b.F = false", "c.F = true");
    }

    [Fact]
    public void Shatter()
    {
      // The cuts 7;2;12 come out as pieces in parameter order, and 12, beyond the domain end 10,
      // adds no piece.
      Host.Has(Host.Run(Line, "s = Component_ShatterCurve C=ln.L t=7;2;12"),
        "s.S = nurbs (0,0,0) to (2,0,0) length 2 domain 0 to 2; nurbs (2,0,0) to (7,0,0) length 5 domain 2 to 7; nurbs (7,0,0) to (10,0,0) length 3 domain 7 to 10");
    }

    // ---- the rules the objects rest on ----

    [Fact]
    public void ArcLengthParameterOnUnevenSpeed()
    {
      // The point one unit along a curve of varying speed: the length from the start to its parameter is 1.
      Host.Has(Host.Run("cu = Component_Curve " + Cps, "a = Component_ArcLengthPoint C=cu.C L=1 N=false", "e = Component_EvaluateCurve C=cu.C t=a.t"),
        "a.t = 0.2893", "e.L = 1");
    }

    /// <summary>
    /// The point (12,1,0) lies past the line's end, so its nearest point is (10,0,0) at sqrt(5) =
    /// 2.2361. (5,3,0) is sqrt(34) = 5.831 from the circle's centre, which puts it 3.831 off the
    /// circle at 2*(5,3)/sqrt(34) = (1.715,1.029).
    /// </summary>
    [Fact]
    public void ClosestPointOffLineEndAndOnCircle()
    {
      Host.Has(Host.Run(Line, Circle, "a = Component_CurveClosestPoint P=12,1,0 C=ln.L", "b = Component_CurveClosestPoint P=5,3,0 C=cir.C"),
        "a.P = (10,0,0)", "a.D = 2.2361", "b.P = (1.715,1.029,0)", "b.D = 3.831");
    }

    [Fact]
    public void DiscontinuitySearch()
    {
      // A kink (a break of tangent direction, here with a vanishing first derivative) splits a NURBS curve; a smooth one stays whole.
      Host.Has(Host.Run("k = Component_Curve V=0,0,0;2,0,0;2,0,0;2,2,0 D=2", "e = Component_ExplodeCurve C=k.C",
          "s = Component_Curve " + Cps, "f = Component_ExplodeCurve C=s.C"),
        "e.V = (0,0,0); (2,0,0); (2,2,0)", "f.V = (0,0,0); (3,1,0)");
    }

    /// <summary>
    /// The sub-curve from 1 to 3 keeps those parameters, and its ends equal the points evaluated at
    /// t=1 and t=3. Taking the whole domain as NURBS keeps the length 4.0191 and the domain 4.015.
    /// </summary>
    [Fact]
    public void PolyCurveNurbsFormKeepsShapeAndParameters()
    {
      Host.Has(Host.Run("kc = Component_KinkyCurve V=0,0,0;1,0.1,0;2,0,0;2,1,0;2.1,2,0 A=0.3", "s = Component_SubCurve C=kc.C D=1/3",
          "n = Component_SubCurve C=kc.C D=0/5", "cp = Component_ControlPoints C=n.C", "e = Component_EvaluateCurve C=kc.C t=1;3"),
        "s.C = nurbs (0.995,0.1,0) to (1.9995,0.99,0) length 2.002 domain 1 to 3", "e.P = (0.995,0.1,0); (1.9995,0.99,0)",
        "n.C = nurbs (0,0,0) to (2.1,2,0) length 4.0191 domain 0 to 4.015", "cp.P = (0,0,0); (1,0.2,0); (2,0,0); (1.9502,1.005,0); (2.1,2,0)");
    }

    [Fact]
    public void PolylineForms()
    {
      // A degree-1 curve explodes into lines; a closed polyline is closed but not periodic.
      Host.Has(Host.Run("c = Component_InterpCurve " + Pts + " D=1", "e = Component_ExplodeCurve C=c.C",
          "pl = Component_Polyline V=0,0,0;1,0,0;1,1,0 C=true", "cl = Component_Closed C=pl.Pl"),
        "e.S = line (0,0,0) to (1,2,0) length 2.2361 domain 0 to 2.2361; line (1,2,0) to (3,1,0) length 2.2361 domain 0 to 2.2361; line (3,1,0) to (4,3,0) length 2.2361 domain 0 to 2.2361",
        "cl.C = true", "cl.P = false");
    }

    /// <summary>
    /// D=5 with four points puts the degree above the point count. The parameters reported for the
    /// open curve equal the chord sums traced at Pts.
    /// </summary>
    [Fact]
    public void InterpolationPassesThroughItsPoints()
    {
      // Open and periodic, odd and even degree, a degree above the point count, a repeated point.
      List<string> o = Host.Run("a = Component_InterpCurve " + Pts, "b = Component_InterpCurve " + Pts + " P=true D=2",
        "c = Component_InterpCurve " + Pts + " D=5", "d = Component_InterpCurve V=0,0,0;1,2,0;1,2,0;3,1,0;4,3,0 P=true",
        "ca = Component_CurveClosestPoint P=0,0,0;1,2,0;3,1,0;4,3,0 C=a.C", "cb = Component_CurveClosestPoint P=0,0,0;1,2,0;3,1,0;4,3,0 C=b.C",
        "cc = Component_CurveClosestPoint P=0,0,0;1,2,0;3,1,0;4,3,0 C=c.C", "cd = Component_CurveClosestPoint P=0,0,0;1,2,0;3,1,0;4,3,0 C=d.C");
      // A distance of zero for every input point shows that each curve passes through all of its
      // points, the repeated one included.
      Host.Has(o, "ca.D = 0; 0; 0; 0", "ca.t = 0; 2.2361; 4.4721; 6.7082", "cb.D = 0; 0; 0; 0", "cc.D = 0; 0; 0; 0", "cd.D = 0; 0; 0; 0");
    }

    /// <summary>
    /// Both ends of the periodic curve must give the same tangent, and curvature equal to four
    /// digits. The last digits differ, so those exact strings are pinned. Three points with D=5
    /// must still close periodically.
    /// </summary>
    [Fact]
    public void PeriodicInterpolationIsSmoothAtTheSeam()
    {
      Host.Has(Host.Run("c = Component_InterpCurve " + Pts + " P=true", "e = Component_EvaluateCurve C=c.C t=0;11.7082",
          "k = Component_CurveCurvature C=c.C t=0;11.7082", "q = Component_InterpCurve V=0,0,0;1,2,0;3,1,0 P=true D=5", "cl = Component_Closed C=q.C"),
        "e.T = (-0.3162,0.9487,0); (-0.3162,0.9487,0)", "k.K = (3.7012,1.2337,0); (3.7013,1.2338,0)", "cl.C = true", "cl.P = true");
    }
  }
}
