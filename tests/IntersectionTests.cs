using System.Collections.Generic;
using Xunit;

namespace Tests
{
  /// <summary>Intersections and regions, and the intersection rules they rest on.</summary>
  public class IntersectionTests
  {
    const string Circle = "c = Component_CircleCNR C=0,0,0 R=2";


    [Fact]
    public void CurveCurve()
    {
      Host.Has(Host.Run(Circle, "x = Component_CurveIntersection A=c.C B=-3,0,0/3,0,0"),
        "x.P = (2,0,0); (-2,0,0)", "x.tA = 0; 3.1416", "x.tB = 5; 1");
    }

    [Fact]
    public void CurveSelf()
    {
      Host.Has(Host.Run("f = Component_Curve V=-2,1,0;2,-1,0;2,1,0;-2,-1,0 P=true", "s = Component_CurveSelfIntersection C=f.C"),
        "s.P = (0,0,0)", "s.t = 1.5");
    }

    [Fact]
    public void CurveLine()
    {
      Host.Has(Host.Run(Circle, "a = Component_CurveLineIntersection C=c.C L=0,0,0/1,0,0",
          "b = Component_CurveLineIntersection C=c.C L=0,0,0/1,0,0 Lf=true", "o = Component_CurveLineIntersection_OBSOLETE C=c.C L=0,0,0/1,0,0",
          "m = Component_CurveLineIntersection C=c.C L=0,0,5/1,0,5"),
        "a.P = (-2,0,0); (2,0,0)", "a.t = 3.1416; 0", "a.E = 2", "b.P = (-2,0,0)", "b.t = 3.1416", "b.E = 1", "o.P = (-2,0,0)", "o.t = 3.1416",
        "m error: Ray could not be cast");
    }

    [Fact]
    public void TrimWithRegion()
    {
      Host.Has(Host.Run(Circle, "ar = Component_Arc R=2 A=0/3.14159265358979", "t = Component_TrimCurveRegion C=-5,0,0/5,0,0 R=c.C",
          "o = Component_TrimCurveRegion C=-5,0,0/5,0,0 R=ar.A"),
        "t.Ci = nurbs (-2,0,0) to (2,0,0) length 4 domain 3 to 7",
        "t.Co = nurbs (-5,0,0) to (-2,0,0) length 3 domain 0 to 3; nurbs (2,0,0) to (5,0,0) length 3 domain 7 to 10",
        "o warning: Curves should only be trimmed with a closed Region.", "o.Ci = (empty)");
    }

    [Fact]
    public void TrimWithRegions()
    {
      Host.Has(Host.Run(Circle, "d = Component_CircleCNR C=-3.5,0,0 R=1", "t = Component_TrimCurveMultipleRegions C=-5,0,0/5,0,0 R=c.C;d.C"),
        "t.Ci = nurbs (-4.5,0,0) to (-2.5,0,0) length 2 domain 0.5 to 2.5; nurbs (-2,0,0) to (2,0,0) length 4 domain 3 to 7");
    }

    /// <summary>A touch is one event; no crossing gives none; crossings at curve ends count, end to end collinear lines meet in a point.</summary>
    [Fact]
    public void TouchMissAndEnds()
    {
      Host.Has(Host.Run(Circle, "t = Component_CurveIntersection A=c.C B=-3,2,0/3,2,0", "d = Component_CircleCNR C=0,-1,0 R=3",
          "u = Component_CurveIntersection A=c.C B=d.C", "n = Component_CurveIntersection A=c.C B=-3,3,0/3,3,0",
          "e = Component_CurveIntersection A=0,0,0/2,0,0 B=2,-1,0/2,1,0", "j = Component_CurveIntersection A=0,0,0/1,0,0 B=1,0,0/2,0,0"),
        "t.P = (0,2,0)", "t.tA = 1.5708", "u.P = (0,2,0)", "n.P = (empty)", "e.P = (2,0,0)", "e.tA = 2", "e.tB = 1", "j.P = (1,0,0)");
    }

    /// <summary>An overlap gives its two ends, at the curves' ends or where they part at a corner; a circle overlaps itself whole.</summary>
    [Fact]
    public void Overlaps()
    {
      Host.Has(Host.Run(Circle, "o = Component_CurveIntersection A=0,0,0/6,0,0 B=3,0,0/9,0,0",
          "pl = Component_Polyline V=0,1,0;2,0,0;6,0,0;8,1,0", "p = Component_CurveIntersection A=pl.Pl B=0,0,0/10,0,0",
          "s = Component_CurveIntersection A=c.C B=c.C"),
        "o.P = (3,0,0); (6,0,0)", "o.tA = 3; 6", "o.tB = 0; 3", "p.P = (2,0,0); (6,0,0)", "p.tA = 1; 2", "p.tB = 2; 6",
        "s.tA = 0; 6.2832");
    }

    /// <summary>Closed curves do not cross themselves at the seam; a polyline crossing is found once.</summary>
    [Fact]
    public void SelfRules()
    {
      Host.Has(Host.Run(Circle, "r = Component_Rectangle X=3 Y=2 R=0.5", "pl = Component_Polyline V=0,0,0;2,2,0;2,0,0;0,2,0",
          "a = Component_CurveSelfIntersection C=c.C", "b = Component_CurveSelfIntersection C=r.R", "d = Component_CurveSelfIntersection C=pl.Pl"),
        "a.P = (empty)", "b.P = (empty)", "d.P = (1,1,0)", "d.t = 0.5");
    }

    /// <summary>Regions work in the plane's coordinates: a curve above the region is inside its shadow; near the boundary of a large region.</summary>
    [Fact]
    public void RegionPlane()
    {
      Host.Has(Host.Run("sq = Component_Polyline V=0,0,0;2,0,0;2,2,0;0,2,0 C=true", "b = Component_CircleCNR C=0,0,0 R=100",
          "a = Component_TrimCurveRegion C=0.5,0.5,3/1.5,1.5,3 R=sq.Pl P=0,0,0/1,0,0/0,1,0",
          "n = Component_TrimCurveRegion C=-200,99.99,0/200,99.99,0 R=b.C"),
        "a.Ci = line (0.5,0.5,3) to (1.5,1.5,3) length 1.4142 domain 0 to 1.4142", "a.Co = (empty)",
        "n.Ci = nurbs (-1.4142,99.99,0) to (1.4142,99.99,0) length 2.8284 domain 198.5858 to 201.4142");
    }
  }
}
