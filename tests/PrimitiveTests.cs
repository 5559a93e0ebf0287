/*
 * Solves each primitive component through Host.Run definitions written as "id = Component_X
 * Input=value", with points given as x,y,z and ";" separating list items. The expected results are
 * printed lines such as "id.Output = ...", plus warning, error and preview lines. Several tests
 * chain components by naming another component's output, as in C=a.Pl. Host.Has receives the
 * output followed by the expected lines.
 */
using Xunit;

namespace Tests
{
  /// <summary>Each primitive object solved from a definition as a user wires it.</summary>
  public class PrimitiveTests
  {
    /// <summary>
    /// Four vertices zigzag through (1,1,0) and (3,-1,0); every PolyArc variant below shares them.
    /// </summary>
    const string Pts = "V=0,0,0;1,1,0;2,0,0;3,-1,0";

    [Fact]
    public void Line()
    {
      // Without B, the second line produces no L output line at all.
      var o = Host.Run("ln = Component_Line A=0,0,0 B=3,4,0", "no = Component_Line A=0,0,0");
      Assert.Contains("ln.L = line (0,0,0) to (3,4,0) length 5", o);
      Assert.DoesNotContain(o, l => l.StartsWith("no.L"));
    }

    [Fact]
    public void LineSDL()
    {
      // A negative length flips the direction along D, but the printed length stays 2.
      Host.Has(Host.Run("a = Component_LineSDL S=1,1,0 D=0,0,5 L=2", "b = Component_LineSDL S=1,1,0 D=0,0,5 L=-2"),
        "a.L = line (1,1,0) to (1,1,2) length 2", "b.L = line (1,1,0) to (1,1,-2) length 2");
    }

    [Fact]
    public void Circles()
    {
      // R=-2 yields radius 2 and an omitted R yields radius 1; the three points of d lie on the
      // unit circle about the origin.
      Host.Has(Host.Run("a = Component_Circle R=-2", "b = Component_Circle", "c = Component_CircleCNR C=1,2,3 N=0,0,1 R=2",
          "d = Component_Circle3Pt A=1,0,0 B=0,1,0 C=-1,0,0"),
        "a.C = circle c(0,0,0) r2 n(0,0,1)", "b.C = circle c(0,0,0) r1 n(0,0,1)", "c.C = circle c(1,2,3) r2 n(0,0,1)",
        "d.C = circle c(0,0,0) r1 n(0,0,1)", "d.P = plane o(0,0,0) x(1,0,0) y(0,1,0)", "d.R = 1");
    }

    [Fact]
    public void InCircle()
    {
      // The 3-4-5 triangle has inradius (3+4-5)/2 = 1, centred at (1,1,0); the collinear second
      // triangle gives an error and an empty C.
      Host.Has(Host.Run("a = Component_InCircle A=0,0,0 B=4,0,0 C=0,3,0", "b = Component_InCircle A=0,0,0 B=4,0,0 C=8,0,0"),
        "a.C = circle c(1,1,0) r1 n(0,0,1)", "a.R = 1", "b error: Triangle is degenerate, solution is not possible", "b.C = (empty)");
    }

    [Fact]
    public void Ellipse()
    {
      // The foci lie on the longer axis, sqrt(25-9) = 4 from the centre; swapping the radii moves
      // them onto y.
      Host.Has(Host.Run("a = Component_Ellipse R1=5 R2=3", "b = Component_Ellipse R1=3 R2=5"),
        "a.F1 = (-4,0,0)", "a.F2 = (4,0,0)", "b.F1 = (0,4,0)", "b.F2 = (0,-4,0)");
    }

    [Fact]
    public void InEllipse()
    {
      // Touches the midpoints of the sides; from the centroid (2,2,0) the nearest point lies sqrt(2) away (minor semi-axis).
      var o = Host.Run("e = Component_InEllipse A=0,0,0 B=6,0,0 C=0,6,0", "cp = Component_CurveClosestPoint P=3,0,0;3,3,0;0,3,0;2,2,0 C=e.E");
      Assert.Contains(o, l => l.StartsWith("e.E = nurbs") && l.EndsWith("closed"));
      Host.Has(o, "cp.D = 0; 0; 0; 1.4142");
    }

    [Fact]
    public void Arcs()
    {
      const string half = "arc c(0,0,0) r2 from (2,0,0) to (-2,0,0) length 6.2832";
      // A radius-2 half arc has length 2 pi = 6.2832; the _OBSOLETE variants also print a domain
      // of 0 to pi.
      Host.Has(Host.Run("a = Component_Arc R=2 A=0/3.14159265358979", "b = Component_Arc_OBSOLETE R=2 A=0/3.14159265358979",
          "c = Component_Arc3Pt A=2,0,0 B=0,2,0 C=-2,0,0", "d = Component_Arc3Pt_OBSOLETE A=2,0,0 B=0,2,0 C=-2,0,0"),
        "a.A = " + half, "a.L = 6.2832", "b.A = " + half + " domain 0 to 3.1416", "b.L = 6.2832",
        "c.A = " + half, "c.P = plane o(0,0,0) x(1,0,0) y(0,1,0)", "c.R = 2",
        "d.A = " + half + " domain 0 to 3.1416", "d.P = plane o(0,0,0) x(1,0,0) y(0,1,0)", "d.R = 2");
    }

    [Fact]
    public void ArcSED()
    {
      const string half = "arc c(1,0,0) r1 from (0,0,0) to (2,0,0) length 3.1416";
      // The chord (0,0,0)-(2,0,0) with start direction +y gives a half circle of radius 1 about
      // (1,0,0); its top point (1,1,0) lies on both arcs, hence the distances of 0.
      Host.Has(Host.Run("a = Component_ArcSED S=0,0,0 E=2,0,0 D=0,1,0", "b = Component_ArcSED_OBSOLETE S=0,0,0 E=2,0,0 D=0,1,0",
          "cp = Component_CurveClosestPoint P=1,1,0 C=a.A;b.A"),
        "a.A = " + half, "a.R = 1", "b.A = " + half + " domain 0 to 3.1416", "b.R = 1", "cp.D = 0; 0");
    }

    [Fact]
    public void ArcCenter()
    {
      // The centre and radius come out the same for an arc and for a full circle.
      Host.Has(Host.Run("a = Component_Arc R=2 A=0/3.14159265358979", "c = Component_Circle R=2",
          "x = Component_ArcCenterPoint A=a.A", "y = Component_ArcCenterPoint A=c.C"),
        "x.C = (0,0,0)", "x.R = 2", "y.C = (0,0,0)", "y.R = 2");
    }

    [Fact]
    public void Rectangle()
    {
      // The sharp 3 by 2 rectangle has perimeter 10; a corner radius of 0.5 trims 8 x 0.5 of
      // straight edge and adds 2 pi x 0.5 of arc: 10 - 4 + 3.1416 = 9.1416.
      Host.Has(Host.Run("a = Component_Rectangle X=3 Y=2 R=0", "b = Component_Rectangle X=3 Y=2 R=0.5"),
        "a.R = polyline (-1.5,-1,0) to (-1.5,-1,0) length 10 domain 0 to 4 closed", "a.L = 10", "b.L = 9.1416");
    }

    [Fact]
    public void Polygon()
    {
      // A hexagon of radius 3 has sides of 3 and perimeter 18; each of the six 60-degree fillets
      // of radius 0.5 removes 2 x 0.2887 and adds 0.5236, giving 17.6775.
      Host.Has(Host.Run("a = Component_Polygon R=3 S=6 Rf=0", "b = Component_Polygon R=3 S=6 Rf=0.5", "c = Component_Polygon S=2"),
        "a.P = poly (3,0,0) to (3,0,0) length 18 domain 0 to 18 closed", "a.L = 18", "b.L = 17.6775",
        "c warning: Polygon must have at least 3 sides", "c.P = (empty)");
    }

    [Fact]
    public void Polyline()
    {
      // Closing the polyline repeats the first vertex at the end, so four input points give five
      // control points.
      Host.Has(Host.Run("a = Component_Polyline V=0,0,0;1,0,0;1,1,0;0,1,0 C=true", "cp = Component_ControlPoints C=a.Pl",
          "b = Component_Polyline V=0,0,0"),
        "a.Pl = polyline (0,0,0) to (0,0,0) length 4 domain 0 to 4 closed", "cp.P = (0,0,0); (1,0,0); (1,1,0); (0,1,0); (0,0,0)",
        "b warning: Insufficient points for a polyline.", "b.Pl = (empty)");
    }

    /// <summary>
    /// In the open case, a half circle of radius 1 runs through the first three points, then a
    /// tangent quarter arc runs to (3,-1,0): 1.5 pi = 4.7124. Closest-point distances of 0 show
    /// that every vertex lies on each curve, and ev.T confirms that the start tangent equals T.
    /// </summary>
    [Fact]
    public void PolyArc()
    {
      // With T=1,0,0 the arcs are a quarter and two three-quarter circles of radius 1: 3.5 pi.
      Host.Has(Host.Run("a = Component_PolyArc " + Pts, "c = Component_PolyArc C=true " + Pts, "t = Component_PolyArc T=1,0,0 " + Pts,
          "o = Component_PolyArc_OBSOLETE " + Pts, "cp = Component_CurveClosestPoint P=0,0,0;1,1,0;2,0,0;3,-1,0 C=a.Crv",
          "cc = Component_CurveClosestPoint P=0,0,0;1,1,0;2,0,0;3,-1,0 C=c.Crv", "ev = Component_EvaluateCurve C=t.Crv t=0",
          "l = Component_PolyArc V=1,0,0;0,0,0;2,0,0;3,1,0"),
        "a.Crv = poly (0,0,0) to (3,-1,0) length 4.7124 domain 0 to 4.7124", "cp.D = 0; 0; 0; 0",
        "c.Crv = poly (0,0,0) to (0,0,0) length 11.0732 domain 0 to 9.4248 closed", "cc.D = 0; 0; 0; 0",
        "t.Crv = poly (0,0,0) to (3,-1,0) length 10.9956 domain 0 to 10.9956", "ev.T = (1,0,0)",
        "o.Crv = poly (0,0,0) to (3,-1,0) length 4.7124 domain 0 to 4.7124",
        // Collinear first points, the second outside the span, give a line, then a quarter arc.
        "l.Crv = poly (1,0,0) to (3,1,0) length 2.5708 domain 0 to 2.5708");
    }

    [Fact]
    public void BiArc()
    {
      // A start tangent up at (0,0,0) and an end tangent down at (4,0,0) make both arcs quarters
      // of one radius-2 circle about (2,0,0), joined at (2,2,0). B is their union, of length 2 pi,
      // and the preview arrow marks the join.
      Host.Has(Host.Run("b = Component_BiArc S=0,0,0 Ts=0,1,0 E=4,0,0 Te=0,-1,0 R=0.5"),
        "b.A1 = arc c(2,0,0) r2 from (0,0,0) to (2,2,0) length 3.1416", "b.A2 = arc c(2,0,0) r2 from (2,2,0) to (4,0,0) length 3.1416",
        "b.B = arc c(2,0,0) r2 from (0,0,0) to (4,0,0) length 6.2832 domain 0 to 3.1416", "b preview: arrow at (2,2,0) along (1,0,0)");
    }

    [Fact]
    public void TangentArcsAndCircleFit()
    {
      // The centres (2,±2.2361,0) lie 3 = 2+1 from both circle centres, so the radius-2 arcs touch
      // each unit circle externally, one third of the way along, at (0.6667,±0.7454,0).
      Host.Has(Host.Run("a = Component_CircleCNR C=0,0,0 R=1", "b = Component_CircleCNR C=4,0,0 R=1",
          "t = Component_TangentArcs A=a.C B=b.C R=2", "f = Component_CircleFit_OBSOLETE A=a.C B=b.C R=2"),
        "t.A = arc c(2,-2.2361,0) r2 from (0.6667,-0.7454,0) to (3.3333,-0.7454,0) length 2.9189",
        "t.B = arc c(2,2.2361,0) r2 from (0.6667,0.7454,0) to (3.3333,0.7454,0) length 2.9189",
        "f.A = circle c(2,-2.2361,0) r2 n(0,0,-1)", "f.B = circle c(2,2.2361,0) r2 n(0,0,-1)");
    }

    [Fact]
    public void SwingArc()
    {
      // One circle is expected per input centre.
      Host.Has(Host.Run("s = Component_SwingArc C=0,0,0;5,0,0;5,5,0 R=2"),
        "s.C = circle c(0,0,0) r2 n(0,0,1); circle c(5,0,0) r3 n(0,0,1); circle c(5,5,0) r2 n(0,0,1)");
    }

    [Fact]
    public void LinePlane()
    {
      // The first line crosses z=0 halfway along, so t = 0.5; the second is parallel to the plane
      // and leaves all three outputs empty.
      Host.Has(Host.Run("a = Component_LinePlaneIntersection L=0,0,-1/0,0,1 P=0,0,0/1,0,0/0,1,0",
          "b = Component_LinePlaneIntersection L=0,0,1/1,0,1 P=0,0,0/1,0,0/0,1,0"),
        "a.P = (0,0,0)", "a.t = 0.5", "a.uv = (0,0,0)", "b.P = (empty)", "b.t = (empty)", "b.uv = (empty)");
    }
  }
}
