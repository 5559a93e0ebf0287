/*
 * Tests the curve-point component end to end. Host.Run definitions check its evaluation and error
 * text. Its attributes, canvas menu, chunk archive and saved state are driven directly to check
 * the slider fraction Parameter. The drag test lays the attributes out before it sends mouse
 * events. The archive test copies a value from one instance into two fresh ones by two separate
 * routes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CurveComponents;
using GH_IO.Serialization;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using RMA.OpenNURBS;
using Xunit;

namespace Tests
{
  /// <summary>Point On Curve: evaluation through its sources, the slider, the presets, the archive and the states.</summary>
  public class PointOnCurveTests
  {
    /// <summary>
    /// The shared source is a 10-unit line along x, so a fraction f evaluates to (10f,0,0).
    /// </summary>
    const string Line = "a = Component_Line A=0,0,0 B=10,0,0";

    [Fact]
    public void EvaluatesEverySourceCurveAtTheFraction()
    {
      // At the fraction 0.5, the line gives (5,0,0) and the radius-2 circle gives (-2,0,0), half a
      // turn from (2,0,0); both points appear on one output line, in source order.
      List<string> o = Host.Run(Line, "c = Component_CircleCNR C=0,0,0 N=0,0,1 R=2", "p = Component_CurvePointAt CurvePoint=a.L;c.C");
      Assert.Contains("p.CurvePoint = (5,0,0); (-2,0,0)", o);
      Assert.Contains("p preview: point (-2,0,0)", o);
    }

    [Fact]
    public void NonCurveSourceGivesErrorAndNullsKeepTheirPlace()
    {
      // The arc's L output is a number, so the first source fails conversion while the line source
      // still yields its midpoint.
      List<string> o = Host.Run(Line, "ar = Component_Arc R=2 A=0/3.14159265358979", "p = Component_CurvePointAt CurvePoint=ar.L;a.L");
      Assert.Contains("p error: Data conversion failed from Number to curve", o);
      Assert.Contains("p.CurvePoint = (5,0,0)", o);

      GH_Param<GH_Curve> src = new GH_Param<GH_Curve>("C", "C", "", GH_ParamAccess.list);
      // A null entry comes before a 0..4 line, so the output branch must hold a null in slot 0 and
      // the midpoint (2,0,0) in slot 1.
      src.PersistentData.AddRange(new object[] { null, new OnLine(new On3dPoint(0, 0, 0), new On3dPoint(4, 0, 0)) });
      Component_CurvePointAt p = new Component_CurvePointAt();
      p.Sources.Add(src);
      p.CollectData();
      Assert.Equal(new[] { "null", "(2,0,0)" }, p.VolatileData.get_Branch(0).Cast<object>().Select(x => x == null ? "null" : x.ToString()));
    }

    /// <summary>
    /// Builds a left-button canvas event at x, with y=10 at mid-height of the 20-high layout
    /// described below.
    /// </summary>
    static GH_CanvasMouseEvent Left(float x) { return new GH_CanvasMouseEvent(MouseButtons.Left, new PointF(x, 10)); }

    [Fact]
    public void DragAddsPixelsOverTravelRoundedAndClamped()
    {
      Component_CurvePointAt p = new Component_CurvePointAt();
      int expired = 0;
      // Counts solution expiries; the whole gesture of down, two moves and up must expire exactly
      // twice.
      p.SolutionExpired += delegate { expired++; };
      IGH_Attributes at = p.Attributes;
      at.ExpireLayout();
      at.PerformLayout();
      GH_Canvas cv = new GH_Canvas();
      // 120 x 20 at the origin: rail 10..110, grip 30 wide at 45..75, so 70 px of travel.
      Assert.Equal(GH_ObjectResponse.Ignore, at.RespondToMouseDown(cv, Left(20)));
      // 60 lies inside the grip, so capture begins, while 20 was on the rail but outside the grip;
      // the grip at 45 means the start fraction is (45-10)/70 = 0.5.
      Assert.Equal(GH_ObjectResponse.Capture, at.RespondToMouseDown(cv, Left(60)));
      at.RespondToMouseMove(cv, Left(70));
      // A move of 10 px over 70 px of travel gives 0.5 + 10/70 = 0.642857, which rounds to 0.643.
      Assert.Equal(0.643, p.Parameter);
      at.RespondToMouseMove(cv, Left(200));
      // An offset of 140 px gives 0.5 + 2 = 2.5, which is clamped to 1.0.
      Assert.Equal(1.0, p.Parameter);
      Assert.Equal(GH_ObjectResponse.Release, at.RespondToMouseUp(cv, Left(200)));
      Assert.Equal(2, expired);
    }

    [Fact]
    public void MenuPresetSetsAnExactThird()
    {
      Component_CurvePointAt p = new Component_CurvePointAt();
      GH_Canvas cv = new GH_Canvas();
      cv.Show(p);
      // Item 2 of the menu shown at (25,25) must set exactly 1/3, since the doubles are compared
      // for exact equality.
      cv.ShowMenu(25, 25).Items[2].PerformClick();
      Assert.Equal(1.0 / 3.0, p.Parameter);
    }

    [Fact]
    public void FractionSurvivesArchiveAndState()
    {
      Component_CurvePointAt p = new Component_CurvePointAt { Parameter = 1.0 / 3.0 }, q = new Component_CurvePointAt(), r = new Component_CurvePointAt();
      GH_Chunk chunk = new GH_Chunk();
      p.Write(chunk);
      q.Read(chunk);
      // Round-trips through the state string, separately from the chunk round trip into q.
      r.LoadState(p.SaveState());
      Assert.Equal(p.Parameter, q.Parameter);
      Assert.Equal(p.Parameter, r.Parameter);
    }

    [Fact]
    public void BadStateGivesErrorAndKeepsTheOldValue()
    {
      // parameter=0.25 applies before the unparsable state "abc", so the error is reported and
      // 0.25 survives, giving (2.5,0,0).
      List<string> o = Host.Run(Line, "p = Component_CurvePointAt CurvePoint=a.L {parameter=0.25;state=abc}");
      Assert.Contains("p error: State failed to deserialize: Cannot parse number: abc", o);
      Assert.Contains("p.CurvePoint = (2.5,0,0)", o);
    }
  }
}
