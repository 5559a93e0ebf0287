using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xunit;

namespace Tests
{
  /// <summary>Fillet, offset and join.</summary>
  public class FilletOffsetTests
  {
    const string Corner = "pl = Component_Polyline V=0,0,0;10,0,0;10,10,0";
    // One NURBS with a 90-degree kink at (10,0,0): the doubled control point makes both spans straight.
    const string Kinked = "k = Component_Curve V=0,0,0;10,0,0;10,0,0;10,10,0 D=2";
    const string Rect = "r = Component_Rectangle X=4 Y=2";
    const string Straight = "st = Component_Polyline V=0,0,0;5,0,0;10,0,0";

    static void Has(List<string> o, string start) { Assert.Contains(o, l => l.StartsWith(start)); }

    [Fact]
    public void FilletCorners()
    {
      var o = Host.Run(Corner, Kinked, "f = Component_FilletCorners C=pl.Pl R=2", "fk = Component_FilletCorners C=k.C R=2",
        "cp = Component_CurveClosestPoint P=10,0,0 C=f.C", "cpk = Component_CurveClosestPoint P=10,0,0 C=fk.C",
        "f0 = Component_FilletCorners C=pl.Pl R=0", "fn = Component_FilletCorners C=pl.Pl R=-1", Straight, "fs = Component_FilletCorners C=st.Pl R=1");
      // Lines of 8, a quarter arc of radius 2 about (8,2,0) (length pi), 2 * sqrt(2) - 2 from the corner.
      Has(o, "f.C = poly (0,0,0) to (10,10,0) length 19.1416");
      Has(o, "fk.C = poly (0,0,0) to (10,10,0) length 19.1416");
      Has(o, "cp.D = 0.8284");
      Has(o, "cpk.D = 0.8284");
      Has(o, "f0.C = polyline (0,0,0) to (10,10,0) length 20");
      Has(o, "fn error: Radius must be larger than or equal to zero");
      Has(o, "fn.C = polyline (0,0,0) to (10,10,0) length 20");
      // A straight run has no corner to round: one line from the first point.
      Has(o, "fs.C = poly (0,0,0) to (10,0,0) length 10");
    }

    [Fact]
    public void FilletCornersDistance()
    {
      var o = Host.Run(Corner, Kinked, "d = Component_FilletCornersDistance C=pl.Pl D=2", "dk = Component_FilletCornersDistance C=k.C D=2",
        "cp = Component_CurveClosestPoint P=10,0,0 C=dk.C", "dn = Component_FilletCornersDistance C=pl.Pl D=-2",
        Straight, "ds = Component_FilletCornersDistance C=st.Pl D=1", "sq = Component_Curve V=0,0,0;10,0,0;10,10,0;0,10,0;0,0,0 D=3",
        "dq = Component_FilletCornersDistance C=sq.C D=2");
      Has(o, "d.C = poly (0,0,0) to (10,10,0) length 19.1416");
      Has(o, "dk.C = poly (0,0,0) to (10,10,0) length 19.1416");
      Has(o, "cp.D = 0.8284");
      Has(o, "dn warning: Distance must be larger than or equal to zero");
      Has(o, "dn.C = polyline (0,0,0) to (10,10,0) length 20");
      Has(o, "ds.C = poly (0,0,0) to (10,0,0) length 10");
      // A closed curve whose only corner is its seam: both ends are trimmed and bridged.
      Has(o, "dq.C = poly (0.0742,1.9981,0) to (0.0742,1.9981,0) length 27.8945 domain 0 to 3.5847 closed");
    }

    [Fact]
    public void OffsetCurve()
    {
      var o = Host.Run(Rect, "c = Component_CircleCNR C=0,0,0 R=2", "s = Component_OffsetCurve C=r.R D=1 3=1",
        "rd = Component_OffsetCurve C=r.R D=1 3=2", "ch = Component_OffsetCurve C=r.R D=1 3=4",
        "oc = Component_OffsetCurve C=c.C D=1", "z = Component_OffsetCurve C=r.R D=0");
      Has(o, "s.C = poly (-3,-2,0) to (-3,-2,0) length 20");      // 6x4
      Has(o, "rd.C = poly (-2,-2,0) to (-2,-2,0) length 18.2832"); // 12 + 2 pi
      Has(o, "ch.C = poly (-2,-2,0) to (-2,-2,0) length 17.6569"); // 12 + 4 sqrt(2)
      Has(o, "oc.C = circle c(0,0,0) r3 ");
      Has(o, "z.C = polyline (-2,-1,0) to (-2,-1,0) length 12");
    }

    [Fact]
    public void OffsetCurveObsolete()
    {
      var o = Host.Run(Rect, "ob = Component_OffsetCurve_OBSOLETE C=r.R D=1");
      Has(o, "ob.C = poly (-2,-2,0) to (-2,-2,0) length 18.2832 domain 0 to 18.2832 closed");
    }

    [Fact]
    public void JoinCurvesObsolete()
    {
      Has(Host.Run("j = Component_JoinCurves_OBSOLETE C=0,0,0/1,0,0;1,0,0/1,1,0;1,1,0/0,1,0"), "j.C = poly (0,0,0) to (0,1,0) length 3");
    }

    [Fact]
    public void OffsetSide()
    {
      // Positive goes to tangent x normal: right of travel, outward for a counter-clockwise curve.
      var o = Host.Run(Rect, "c = Component_CircleCNR C=0,0,0 R=2", "ln = Component_OffsetCurve C=0,0,0/10,0,0 D=1",
        "in = Component_OffsetCurve C=r.R D=-0.5", "nz = Component_OffsetCurve C=r.R D=0.5 P=0,0,0/0,1,0/1,0,0",
        "ci = Component_OffsetCurve C=c.C D=-1", "cx = Component_OffsetCurve C=c.C D=-3");
      Has(o, "ln.C = line (0,-1,0) to (10,-1,0)");
      Has(o, "in.C = poly (-1.5,-0.5,0) to (-1.5,-0.5,0) length 8");
      Has(o, "nz.C = poly (-1.5,-0.5,0) to (-1.5,-0.5,0) length 8");
      Has(o, "ci.C = circle c(0,0,0) r1 ");
      Has(o, "cx error: Curve offset failed.");
    }

    [Fact]
    public void OffsetCornerStylesNoneAndSmooth()
    {
      var o = Host.Run(Rect, "n = Component_OffsetCurve C=r.R D=1 3=0", "sm = Component_OffsetCurve C=r.R D=1 3=3");
      // None leaves the gaps: four separate lines.
      Has(o, "n.C = line (-2,-2,0) to (2,-2,0) length 4 domain 0 to 4; line (3,-1,0) to (3,1,0)");
      Assert.Equal(4, o.First(l => l.StartsWith("n.C")).Split(';').Length);
      // Smooth: a parabola through the sharp corner's control point, longer than the round arc.
      Has(o, "sm.C = poly (-2,-2,0) to (-2,-2,0) length 18.4929");
    }

    [Fact]
    public void OffsetTrimsOverlapsAndDropsCollapsedArcs()
    {
      var o = Host.Run(Kinked, "r = Component_Rectangle X=4 Y=2 R=0.5", "rr = Component_OffsetCurve C=r.R D=-0.75",
        "ok = Component_OffsetCurve C=k.C D=-1 3=2");
      // The corner arcs (radius 0.5) vanish and the lines meet sharp: a 2.5 x 0.5 rectangle.
      Has(o, "rr.C = poly (-1.25,-0.25,0) to (-1.25,-0.25,0) length 6");
      Has(o, "ok.C = poly (0,1,0) to (9,10,0) length 18");
    }

    [Fact]
    public void OffsetNurbsWithinTolerance()
    {
      string fr = string.Join(";", Enumerable.Range(0, 40).Select(i => (i / 40.0).ToString(CultureInfo.InvariantCulture)));
      var o = Host.Run("e = Component_Ellipse R1=5 R2=3", "oe = Component_OffsetCurve C=e.E D=1",
        "p = Component_ArcLengthPoint C=oe.C L=" + fr + " N=true", "cp = Component_CurveClosestPoint P=p.P C=e.E");
      Has(o, "oe.C = nurbs (6,0,0) to (6,0,0)");
      Assert.EndsWith("closed", o.First(l => l.StartsWith("oe.C")));
      double[] d = o.First(l => l.StartsWith("cp.D = ")).Substring(7).Split(';').Select(x => double.Parse(x, CultureInfo.InvariantCulture)).ToArray();
      Assert.Equal(40, d.Length);
      Assert.All(d, x => Assert.InRange(x, 0.99, 1.01));
    }

    [Fact]
    public void FilletRadiusTooLargeAndLineArcCorner()
    {
      var o = Host.Run(Corner, Kinked, "a = Component_Arc R=2 A=0/3.14159265358979", "j = Component_JoinCurves_OBSOLETE C=6,0,0/2,0,0;a.A",
        "f = Component_FilletCorners C=pl.Pl R=20", "fk = Component_FilletCorners C=k.C R=20", "fa = Component_FilletCorners C=j.C R=0.5");
      // A polyline corner shrinks the radius to reach half a leg (radius 5); the curve path leaves the corner.
      Has(o, "f.C = poly (0,0,0) to (10,10,0) length 17.854");
      Has(o, "fk.C = poly (0,0,0) to (10,10,0) length 20");
      // Outside the circle: centre (sqrt 6, 0.5), touching the line at x = 2.4495 and the arc at (1.9596,0.4).
      Has(o, "fa.C = poly (6,0,0) to (-2,0,0) length 10.1157");
    }

    [Fact]
    public void JoinOrderAndReversal()
    {
      var o = Host.Run("j = Component_JoinCurves_OBSOLETE C=1,1,0/1,0,0;0,0,0/1,0,0;0,1,0/1,1,0",
        "sq = Component_JoinCurves_OBSOLETE C=0,0,0/1,0,0;0,1,0/1,1,0;1,0,0/1,1,0;0,0,0/0,1,0");
      // Grows from the first curve at its end (the second reversed), then at its start (the third).
      Has(o, "j.C = poly (0,1,0) to (0,0,0) length 3");
      Has(o, "sq.C = poly (0,0,0) to (0,0,0) length 4 domain 0 to 4 closed");
    }
  }
}
