/*
 * Checks host rules rather than single objects: longest-list matching, list versus item inputs,
 * defaults for inputs left out, a bad value stopping only its own object, and the object listing.
 * Each test runs definition lines or `Example.Program.List` and inspects the output lines.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
  /// <summary>The host's loading, matching and data rules that every object rests on.</summary>
  public class HostRulesTests
  {
    [Fact]
    public void LongestListRepeatsLastItem()
    {
      // A has three items and B two, so the third line reuses B's last point (1,5,0) and is
      // sqrt(1+25) = 5.099 long.
      Assert.Contains("l.L = line (0,0,0) to (0,5,0) length 5; line (1,0,0) to (1,5,0) length 5; line (2,0,0) to (1,5,0) length 5.099",
        Host.Run("l = Component_Line A=0,0,0;1,0,0;2,0,0 B=0,5,0;1,5,0"));
    }

    [Fact]
    public void ListInputGetsWholeListEachRun()
    {
      // V is a list input, C an item input: two runs, each with all four points.
      Assert.Contains("p.Pl = polyline (0,0,0) to (0,0,0) length 4 domain 0 to 4 closed; polyline (0,0,0) to (0,1,0) length 3 domain 0 to 3",
        Host.Run("p = Component_Polyline V=0,0,0;1,0,0;1,1,0;0,1,0 C=true;false"));
    }

    [Fact]
    public void InputsLeftOut()
    {
      var o = Host.Run("r = Component_Rectangle", "x = Component_Rectangle X=4", "p = Component_Polyline C=true",
        "a = Component_PolyArc V=0,0,0;1,1,0;2,0,0");
      // The defaults give a rectangle 3 by 0.5, perimeter 7, and X=4 gives 2*(4+0.5) = 9. The
      // polyline without V warns and reports not solved. Three points make a half circle of radius
      // 1, length pi.
      Host.Has(o, "r.R = polyline (-1.5,-0.25,0) to (-1.5,-0.25,0) length 7 domain 0 to 4 closed", "x.L = 9",
        "p warning: Input parameter V failed to collect data", "p: not solved",
        "a.Crv = poly (0,0,0) to (2,0,0) length 3.1416 domain 0 to 3.1416");
      // Rules out any output from the unsolved polyline and any warning or error line from a or r.
      Assert.DoesNotContain(o, l => l.StartsWith("p.") || l.StartsWith("a ") || l.StartsWith("r "));
    }

    [Fact]
    public void SecondSetDataReplacesFirst()
    {
      // Two separate lines give two join results; the obsolete join keeps only the last.
      var o = Host.Run("j = Component_JoinCurves_OBSOLETE C=0,0,0/1,0,0;5,0,0/6,0,0");
      // Single fails if the join reports zero or several result lines.
      string j = o.Single(l => l.StartsWith("j.C = "));
      // Multiple items would be joined by "; ", so this allows only one curve in the result.
      Assert.DoesNotContain("; ", j);
      Assert.Contains("length 1", j);
      Assert.DoesNotContain(o, l => l.StartsWith("j error"));
    }

    [Fact]
    public void BadValueIsReportedAndObjectNotSolved()
    {
      // The unreadable B value must not stop the next object from solving.
      var o = Host.Run("bad = Component_Line A=0,0,0 B=1,x,0", "ok = Component_Line A=0,0,0 B=3,4,0");
      Host.Has(o, "bad: cannot read value '1,x,0' of B", "ok.L = line (0,0,0) to (3,4,0) length 5");
      Assert.DoesNotContain(o, l => l.StartsWith("bad.") || l.StartsWith("bad preview"));
    }

    [Fact]
    public void ListLoadsEveryObjectWithIcon()
    {
      StringWriter w = new StringWriter();
      Example.Program.List(w);
      // Carriage returns are stripped so the split on '\n' works with either line ending.
      string[] lines = w.ToString().Replace("\r", "").Split('\n');
      Assert.Equal("64 objects", lines[0]);
      // Object headers start at the first column, and parameter lines are indented by two spaces.
      var heads = lines.Skip(1).Where(l => l.Length > 0 && l[0] != ' ').ToList();
      Assert.Equal(64, heads.Count);
      Assert.Equal(new[] { "Component_CircleFit_OBSOLETE", "Component_CurveDomain_OBSOLETE", "Component_SwingArc" },
        heads.Where(l => l.EndsWith("icon none")).Select(l => l.Substring(0, l.IndexOf(':'))).ToArray());
      // 3 objects without an icon plus 61 with a 24x24 icon make up all 64 headers.
      Assert.Equal(61, heads.Count(l => l.EndsWith("icon 24x24")));
      Assert.Contains("Component_Line: \"Line\" (Ln) Curve/Primitive primary icon 24x24", heads);
      Assert.Contains("  in  R \"Radius\" Number item default 1", lines);
    }
  }
}
