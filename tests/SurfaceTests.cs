/*
 * Drives surface, BRep and Curve | Plane components through Host.Run, using box: and srf: literal
 * inputs. SurfaceJobs checks the plain result of each component. SurfaceRules covers the edge
 * cases: how a curve that is never cut gets classed, open BReps, closed-curve seams, clipped or
 * missed projections, and curves lying in or parallel to a plane. The split and trim tests run the
 * single-BRep and multiple-BRep components on the same input and expect identical lines.
 */
using Xunit;

namespace Tests
{
  /// <summary>Surfaces and BReps, and Curve | Plane, solved through the example.</summary>
  public class SurfaceJobs
  {
    /// <summary>
    /// The test line runs along x at y=z=5 from -5 to 15, so it crosses the box faces x=0 and x=10.
    /// </summary>
    const string Line = "C=-5,5,5/15,5,5", Box = "B=box:0,0,0/10,10,10";

    [Fact]
    public void IsoCurve()
    {
      // On the 10 by 10 surface over XY, uv=3,7 gives the U isocurve at y=7 and the V isocurve at
      // x=3.
      var o = Host.Run("iso = Component_IsoCurve S=srf:0,0,0/1,0,0/0,1,0/10/10 uv=3,7,0");
      Assert.Contains("iso.U = line (0,7,0) to (10,7,0) length 10 domain 0 to 10", o);
      Assert.Contains("iso.V = line (3,0,0) to (3,10,0) length 10 domain 0 to 10", o);
    }

    [Fact]
    public void CurvePlane()
    {
      // A radius-2 circle in the XZ plane meets the YZ plane at its top and bottom, at t = pi/2
      // and 3pi/2; uv gives the plane coordinates, y then z.
      var o = Host.Run("c = Component_CircleCNR C=0,0,0 N=0,1,0 R=2", "x = Component_CurvePlaneIntersection C=c.C P=0,0,0/0,1,0/0,0,1");
      Assert.Contains("x.P = (0,0,2); (0,0,-2)", o);
      Assert.Contains("x.t = 1.5708; 4.7124", o);
      Assert.Contains("x.uv = (0,2,0); (0,-2,0)", o);
    }

    [Fact]
    public void OffsetOnSurface()
    {
      var o = Host.Run("off = Component_OffsetCurveOnSurface C=2,5,0/8,5,0 D=1 S=srf:0,0,0/1,0,0/0,1,0/10/10");
      // Either side of the line at distance 1 is accepted.
      Assert.Contains(o, l => l == "off.C = line (2,4,0) to (8,4,0) length 6 domain 0 to 6" || l == "off.C = line (2,6,0) to (8,6,0) length 6 domain 0 to 6");
    }

    [Fact]
    public void Project()
    {
      // Every wire is output: the circle on the bottom face and on the top face.
      var o = Host.Run("c = Component_CircleCNR C=5,5,20 R=2", "p = Component_ProjectCurves C=c.C " + Box + " D=0,0,1");
      Assert.Contains("p.C = circle c(5,5,0) r2 at (7,5,0) length 12.5664 domain 0 to 6.2832 closed; circle c(5,5,10) r2 at (7,5,10) length 12.5664 domain 0 to 6.2832 closed", o);
    }

    [Fact]
    public void Split()
    {
      // Cuts at x=0 and x=10 split the 0..20 domain into 0-5, 5-15 and 15-20, and P holds the two
      // crossing points.
      var o = Host.Run("s = Component_SplitCurveBRep " + Line + " " + Box, "m = Component_SplitCurveMultipleBReps " + Line + " " + Box);
      foreach (string id in new[] { "s", "m" })
      {
        Assert.Contains(id + ".C = nurbs (-5,5,5) to (0,5,5) length 5 domain 0 to 5; nurbs (0,5,5) to (10,5,5) length 10 domain 5 to 15; nurbs (10,5,5) to (15,5,5) length 5 domain 15 to 20", o);
        Assert.Contains(id + ".P = (0,5,5); (10,5,5)", o);
      }
    }

    [Fact]
    public void Trim()
    {
      // The middle piece is inside the box and the two end pieces are outside.
      var o = Host.Run("t = Component_TrimCurveBRep " + Line + " " + Box, "m = Component_TrimCurveMultipleBReps " + Line + " " + Box);
      foreach (string id in new[] { "t", "m" })
      {
        Assert.Contains(id + ".Ci = nurbs (0,5,5) to (10,5,5) length 10 domain 5 to 15", o);
        Assert.Contains(id + ".Co = nurbs (-5,5,5) to (0,5,5) length 5 domain 0 to 5; nurbs (10,5,5) to (15,5,5) length 5 domain 15 to 20", o);
      }
    }
  }

  public class SurfaceRules
  {
    [Fact]
    public void UncutCurveGoesByItsMidpoint()
    {
      // Neither line meets the box surface, so each goes wholly to one side by its midpoint:
      // (5,5,5) is inside and (15,5,5) is outside. The length is 6 sqrt 3 = 10.3923.
      var o = Host.Run("i = Component_TrimCurveBRep C=2,2,2/8,8,8 B=box:0,0,0/10,10,10", "x = Component_TrimCurveBRep C=12,2,2/18,8,8 B=box:0,0,0/10,10,10");
      Assert.Contains("i.Co = (empty)", o);
      Assert.Contains("x.Ci = (empty)", o);
      Assert.Contains("x.Co = line (12,2,2) to (18,8,8) length 10.3923 domain 0 to 10.3923", o);
    }

    [Fact]
    public void OpenBrepIsNeverInside()
    {
      // The single plane at x=5 cuts the line but encloses nothing, so both pieces land in Co,
      // alongside the warnings.
      string srf = " C=-5,5,5/15,5,5 B=srf:5,0,0/0,1,0/0,0,1/10/10";
      var o = Host.Run("t = Component_TrimCurveBRep" + srf, "m = Component_TrimCurveMultipleBReps" + srf);
      Assert.Contains(o, l => l.StartsWith("t warning: Curves should only be trimmed with a closed BRep."));
      Assert.Contains(o, l => l.StartsWith("m warning: Brep is not closed"));
      foreach (string id in new[] { "t", "m" })
      {
        Assert.Contains(id + ".Ci = (empty)", o);
        Assert.Contains(id + ".Co = nurbs (-5,5,5) to (5,5,5) length 10 domain 0 to 10; nurbs (5,5,5) to (15,5,5) length 10 domain 10 to 20", o);
      }
    }

    [Fact]
    public void ClosedCurveSeamMovesToFirstCrossing()
    {
      // The circle crosses the face x=0 at (0,5,8) and (0,5,2): two pieces, not three.
      var o = Host.Run("c = Component_CircleCNR C=0,5,5 N=0,1,0 R=3", "t = Component_TrimCurveBRep C=c.C B=box:0,0,0/10,10,10");
      // Ci is the half inside the box, from pi/2 to 3pi/2; Co runs on past 2 pi to 5pi/2 as one
      // piece across the circle's seam.
      Assert.Contains("t.Ci = nurbs (0,5,8) to (0,5,2) length 9.4248 domain 1.5708 to 4.7124", o);
      Assert.Contains("t.Co = nurbs (0,5,2) to (0,5,8) length 9.4248 domain 4.7124 to 7.854", o);
    }

    [Fact]
    public void ProjectionClippedOrMissing()
    {
      // The box starting at x=4 removes the arc from 120 to 240 degrees, where cos = -1/2. The
      // kept 4pi/3 of a radius-2 circle is 8.3776 long and starts at 240 degrees (4.1888).
      var o = Host.Run("c = Component_CircleCNR C=5,5,20 R=2", "cut = Component_ProjectCurves C=c.C B=box:4,0,0/10,10,10",
        "miss = Component_ProjectCurves C=c.C B=box:20,0,0/30,10,10", "ln = Component_ProjectCurves C=5,-5,20/5,15,20 B=box:0,0,0/10,10,10");
      Assert.Contains("cut.C = arc c(5,5,0) r2 from (4,3.2679,0) to (4,6.7321,0) length 8.3776 domain 4.1888 to 8.3776; arc c(5,5,10) r2 from (4,3.2679,10) to (4,6.7321,10) length 8.3776 domain 4.1888 to 8.3776", o);
      Assert.Contains("miss.C = (empty)", o);
      // A line longer than the faces: both ends fall outside them.
      Assert.Contains("ln.C = line (5,0,0) to (5,10,0) length 10 domain 5 to 15; line (5,0,10) to (5,10,10) length 10 domain 5 to 15", o);
    }

    [Fact]
    public void CurveInPlaneOverlapsAndParallelMisses()
    {
      // A segment lying in the plane reports both of its ends, at t 0 and 2; a parallel segment
      // off the plane reports nothing.
      var o = Host.Run("in = Component_CurvePlaneIntersection C=-1,0,0/1,0,0 P=0,0,0/1,0,0/0,1,0", "par = Component_CurvePlaneIntersection C=-1,0,1/1,0,1 P=0,0,0/1,0,0/0,1,0");
      Assert.Contains("in.P = (-1,0,0); (1,0,0)", o);
      Assert.Contains("in.t = 0; 2", o);
      Assert.Contains("par.P = (empty)", o);
    }
  }
}
