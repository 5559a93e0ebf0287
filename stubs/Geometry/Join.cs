// Stand-in for the geometry toolkit: joining curves end to end. A small working replacement
// written from the plug-in's calls.
using System;
using System.Collections.Generic;

namespace RMA.OpenNURBS
{
  static class CurveJoin
  {
    /// <summary>
    /// Chains the curves whose ends meet within the tolerance. Each chain starts at the first free
    /// curve (input order) and grows at its end, then at its start, taking the nearest free end
    /// each time and reversing a curve that runs the other way (never when preserve is set). A
    /// chain of one curve is that curve; a longer one becomes a poly curve (nested poly curves are
    /// flattened), closed exactly when its ends meet.
    /// </summary>
    internal static OnCurve[] Join(OnCurve[] curves, double tolerance, bool preserve = false)
    {
      if (curves == null) return null;
      List<OnCurve> free = new List<OnCurve>();
      foreach (OnCurve c in curves) if (c != null) free.Add(c.DuplicateCurve());
      List<OnCurve> result = new List<OnCurve>();
      while (free.Count > 0)
      {
        List<OnCurve> chain = new List<OnCurve> { free[0] };
        free.RemoveAt(0);
        bool atEnd = true;
        while (chain.Count == 1 ? !chain[0].IsClosed() : chain[0].PointAtStart().DistanceTo(chain[chain.Count - 1].PointAtEnd()) > tolerance)
        {
          On3dPoint p = atEnd ? chain[chain.Count - 1].PointAtEnd() : chain[0].PointAtStart();
          int best = -1; bool flip = false; double bd = tolerance;
          for (int i = 0; i < free.Count; i++)
            for (int e = 0; e < 2; e++)
            {
              bool f = (e == 0) != atEnd;
              double d = (e == 0 ? free[i].PointAtStart() : free[i].PointAtEnd()).DistanceTo(p);
              if ((!preserve || !f) && d <= bd) { bd = d; best = i; flip = f; }
            }
          if (best < 0) { if (!atEnd) break; atEnd = false; continue; }
          OnCurve c = free[best];
          free.RemoveAt(best);
          if (flip) c.Reverse();
          if (atEnd) chain.Add(c); else chain.Insert(0, c);
        }
        if (chain.Count == 1) { result.Add(chain[0]); continue; }
        On3dPoint s = chain[0].PointAtStart();
        OnCurve last = chain[chain.Count - 1];
        double gap = s.DistanceTo(last.PointAtEnd());
        if (gap > 0.0 && gap <= tolerance && !last.SetEndPoint(s))
        {
          last = last.NurbsCurve();
          last.SetEndPoint(s);
          chain[chain.Count - 1] = last;
        }
        OnPolyCurve pc = new OnPolyCurve();
        foreach (OnCurve c in chain)
        {
          OnPolyCurve sub = c as OnPolyCurve;
          if (sub == null) pc.AppendAndMatch(c);
          else for (int i = 0; i < sub.Count(); i++) pc.AppendAndMatch(sub.SegmentCurve(i).DuplicateCurve());
        }
        result.Add(pc);
      }
      return result.ToArray();
    }
  }
}
