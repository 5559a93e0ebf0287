// Stand-in for the geometry toolkit: line, arc, polyline and poly curves. A small working
// replacement written from the plug-in's calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace RMA.OpenNURBS
{
  public abstract partial class OnCurve
  {
    /// <summary>Moves the start (or end) of the curve onto p; used to match pieces end to end.</summary>
    internal abstract bool SetStartPoint(On3dPoint p);
    internal abstract bool SetEndPoint(On3dPoint p);

    protected static int FindSpan(IList<double> t, double x, bool fromLeft)
    {
      int n = t.Count - 1;
      for (int i = 0; i < n; i++)
      {
        if (fromLeft ? x <= t[i + 1] : x < t[i + 1]) return i;
      }
      return n - 1;
    }
  }

  public class OnLineCurve : OnCurve
  {
    public static readonly OnClassId m_ON_LineCurve_class_id = new OnClassId(typeof(OnLineCurve));
    public OnLine m_line;
    public OnInterval m_t;

    public OnLineCurve(On3dPoint a, On3dPoint b) : this(new OnLine(a, b)) { }
    public OnLineCurve(OnLine l)
    {
      m_line = new OnLine(l);
      double len = m_line.Length();
      m_t = new OnInterval(0.0, len > 0 ? len : 1.0);
    }
    public OnLineCurve(OnLineCurve c) { m_line = new OnLine(c.m_line); m_t = new OnInterval(c.m_t); }

    public override OnInterval Domain() { return new OnInterval(m_t); }
    public override bool SetDomain(double t0, double t1) { if (!(t0 < t1)) return false; m_t = new OnInterval(t0, t1); return true; }
    public override void Evaluate(double t, bool fromLeft, out On3dPoint p, out On3dVector d1, out On3dVector d2)
    {
      p = m_line.PointAt(m_t.NormalizedParameterAt(t));
      d1 = m_line.Direction() / m_t.Length();
      d2 = new On3dVector(0, 0, 0);
    }
    public override double[] SpanBreaks() { return new[] { m_t[0], m_t[1] }; }
    protected override int SamplesPerSpan() { return 1; }
    public override bool Trim(OnInterval d)
    {
      if (!(d[0] < d[1])) return false;
      m_line = new OnLine(PointAt(d[0]), PointAt(d[1]));
      m_t = new OnInterval(d);
      return true;
    }
    public override bool Reverse() { m_line = new OnLine(m_line.to, m_line.from); m_t = new OnInterval(-m_t[1], -m_t[0]); return true; }
    public override bool Transform(OnXform x) { m_line = new OnLine(x.Apply(m_line.from), x.Apply(m_line.to)); return true; }
    public override OnCurve DuplicateCurve() { return new OnLineCurve(this); }
    public override OnNurbsCurve NurbsCurve()
    {
      OnNurbsCurve n = new OnNurbsCurve(3, false, 2, 2);
      n.SetCV(0, m_line.from); n.SetCV(1, m_line.to);
      n.SetKnot(0, m_t[0]); n.SetKnot(1, m_t[1]);
      return n;
    }
    public override int IsPolyline(ArrayOn3dPoint points)
    {
      if (points != null) { points.Empty(); points.Append(m_line.from); points.Append(m_line.to); }
      return 2;
    }
    internal override bool SetStartPoint(On3dPoint p) { m_line.from = new On3dPoint(p); return true; }
    internal override bool SetEndPoint(On3dPoint p) { m_line.to = new On3dPoint(p); return true; }
  }

  public class OnArcCurve : OnCurve
  {
    public static readonly OnClassId m_ON_ArcCurve_class_id = new OnClassId(typeof(OnArcCurve));
    public OnArc m_arc;
    public OnInterval m_t;

    public OnArcCurve(OnArc a) { m_arc = new OnArc(a); m_t = a.Domain(); }
    public OnArcCurve(OnCircle c) : this(new OnArc(c, new OnInterval(0.0, 2.0 * Math.PI))) { }
    public OnArcCurve(OnArcCurve c) { m_arc = new OnArc(c.m_arc); m_t = new OnInterval(c.m_t); }

    public override bool IsArc() { return true; }
    public bool IsCircle() { return m_arc.IsCircle(); }
    public override bool IsPeriodic() { return m_arc.IsCircle(); }
    public override OnInterval Domain() { return new OnInterval(m_t); }
    public override bool SetDomain(double t0, double t1) { if (!(t0 < t1)) return false; m_t = new OnInterval(t0, t1); return true; }
    double AngleAt(double t) { return m_arc.m_angle.ParameterAt(m_t.NormalizedParameterAt(t)); }
    public override void Evaluate(double t, bool fromLeft, out On3dPoint p, out On3dVector d1, out On3dVector d2)
    {
      double a = AngleAt(t), k = m_arc.m_angle.Length() / m_t.Length();
      p = m_arc.PointAt(a);
      d1 = m_arc.DerivativeAt(a) * k;
      d2 = m_arc.SecondDerivativeAt(a) * (k * k);
    }
    public override double[] SpanBreaks() { return new[] { m_t[0], m_t[1] }; }
    public override bool Trim(OnInterval d)
    {
      if (!(d[0] < d[1])) return false;
      m_arc.m_angle = new OnInterval(AngleAt(d[0]), AngleAt(d[1]));
      m_t = new OnInterval(d);
      return true;
    }
    public override bool Reverse() { m_arc.Reverse(); m_t = new OnInterval(-m_t[1], -m_t[0]); return true; }
    /// <summary>Only transforms that keep angles keep an arc an arc; others fail and leave it alone.</summary>
    public override bool Transform(OnXform x)
    {
      double s;
      if (!x.IsSimilarity(out s)) return false;
      On3dPoint o = x.Apply(m_arc.plane.origin);
      On3dVector xa = x.ApplyVector(m_arc.plane.xaxis), ya = x.ApplyVector(m_arc.plane.yaxis);
      m_arc.plane = new OnPlane(o, xa, ya);
      m_arc.radius *= s;
      return true;
    }
    public override OnCurve DuplicateCurve() { return new OnArcCurve(this); }
    public override OnNurbsCurve NurbsCurve()
    {
      OnNurbsCurve n = OnNurbsCurve.FromArc(m_arc);
      n.SetDomain(m_t[0], m_t[1]);
      return n;
    }
    public override bool ChangeClosedCurveSeam(double t)
    {
      if (!IsCircle()) return false;
      double a = AngleAt(t), len = m_t.Length();
      m_arc.m_angle = new OnInterval(a, a + 2.0 * Math.PI);
      m_t = new OnInterval(t, t + len);
      return true;
    }
    /// <summary>
    /// Unlike openNURBS, which rebuilds a non-circular arc so that it starts at p while keeping its
    /// end point and end tangent, this stub never moves the arc. It reports success only when p
    /// already lies within 1e-8 of the start, so AppendAndMatch falls back to a NURBS copy of the
    /// arc instead.
    /// </summary>
    internal override bool SetStartPoint(On3dPoint p) { return p.DistanceTo(PointAtStart()) <= 1e-8; }
    internal override bool SetEndPoint(On3dPoint p) { return p.DistanceTo(PointAtEnd()) <= 1e-8; }
  }

  public class OnPolyline : On3dPointArray
  {
    public OnPolyline() { }
    public OnPolyline(IEnumerable<On3dPoint> pts) : base(pts) { }
    public bool IsClosed() { return Count() > 3 && this[0].DistanceTo(this[Count() - 1]) <= 1e-12; }
    public double Length() { double l = 0; for (int i = 1; i < Count(); i++) l += this[i - 1].DistanceTo(this[i]); return l; }
  }

  public interface IOnPolylineCurve : IOnCurve
  {
    OnPolyline m_pline { get; }
  }

  /// <summary>Vertex i sits at parameter m_t[i]; a new polyline curve numbers its vertices 0, 1, 2 ...</summary>
  public class OnPolylineCurve : OnCurve, IOnPolylineCurve
  {
    public static readonly OnClassId m_ON_PolylineCurve_class_id = new OnClassId(typeof(OnPolylineCurve));
    public OnPolyline m_pline { get; set; }
    public List<double> m_t;

    public OnPolylineCurve(ArrayOn3dPoint pts)
    {
      m_pline = new OnPolyline(pts);
      m_t = Enumerable.Range(0, m_pline.Count()).Select(i => (double)i).ToList();
    }
    public OnPolylineCurve(OnPolylineCurve c) { m_pline = new OnPolyline(c.m_pline); m_t = new List<double>(c.m_t); }

    public static IOnPolylineCurve ConstCast(IOnObject o) { return o as IOnPolylineCurve; }

    public override bool IsValid() { return m_pline.Count() >= 2 && base.IsValid(); }
    public override OnInterval Domain() { return new OnInterval(m_t[0], m_t[m_t.Count - 1]); }
    public override bool SetDomain(double t0, double t1)
    {
      if (!(t0 < t1)) return false;
      OnInterval d = Domain();
      m_t = m_t.Select(x => t0 + (x - d[0]) * (t1 - t0) / d.Length()).ToList();
      return true;
    }
    public override void Evaluate(double t, bool fromLeft, out On3dPoint p, out On3dVector d1, out On3dVector d2)
    {
      int i = FindSpan(m_t, t, fromLeft);
      double s = (t - m_t[i]) / (m_t[i + 1] - m_t[i]);
      p = m_pline[i] + (m_pline[i + 1] - m_pline[i]) * s;
      d1 = (m_pline[i + 1] - m_pline[i]) / (m_t[i + 1] - m_t[i]);
      d2 = new On3dVector(0, 0, 0);
    }
    public override double[] SpanBreaks() { return m_t.ToArray(); }
    protected override int SamplesPerSpan() { return 1; }
    public override bool Trim(OnInterval d)
    {
      if (!(d[0] < d[1])) return false;
      List<On3dPoint> pts = new List<On3dPoint> { PointAt(d[0]) };
      List<double> ts = new List<double> { d[0] };
      for (int i = 0; i < m_t.Count; i++) if (m_t[i] > d[0] && m_t[i] < d[1]) { pts.Add(m_pline[i]); ts.Add(m_t[i]); }
      On3dPoint pe; On3dVector a, b;
      Evaluate(d[1], true, out pe, out a, out b);
      pts.Add(pe); ts.Add(d[1]);
      m_pline = new OnPolyline(pts); m_t = ts;
      return true;
    }
    public override bool Reverse()
    {
      m_pline = new OnPolyline(m_pline.Reverse());
      m_t = m_t.Select(x => -x).Reverse().ToList();
      return true;
    }
    public override bool Transform(OnXform x) { m_pline = new OnPolyline(m_pline.Select(x.Apply)); return true; }
    public override OnCurve DuplicateCurve() { return new OnPolylineCurve(this); }
    public override OnNurbsCurve NurbsCurve()
    {
      int n = m_pline.Count();
      OnNurbsCurve c = new OnNurbsCurve(3, false, 2, n);
      for (int i = 0; i < n; i++) { c.SetCV(i, m_pline[i]); c.SetKnot(i, m_t[i]); }
      return c;
    }
    public override int IsPolyline(ArrayOn3dPoint points)
    {
      if (points != null) { points.Empty(); foreach (On3dPoint p in m_pline) points.Append(p); }
      return m_pline.Count();
    }
    public override bool ChangeClosedCurveSeam(double t)
    {
      if (!IsClosed()) return false;
      OnInterval d = Domain();
      OnPolylineCurve a = new OnPolylineCurve(this), b = new OnPolylineCurve(this);
      if (t > d[0] && !a.Trim(new OnInterval(t, d[1]))) return false;
      if (t <= d[0] || t >= d[1]) return true;
      b.Trim(new OnInterval(d[0], t));
      List<On3dPoint> pts = a.m_pline.ToList();
      List<double> ts = new List<double>(a.m_t);
      for (int i = 1; i < b.m_pline.Count(); i++) { pts.Add(b.m_pline[i]); ts.Add(b.m_t[i] + d.Length()); }
      m_pline = new OnPolyline(pts); m_t = ts;
      return true;
    }
    internal override bool SetStartPoint(On3dPoint p) { m_pline[0] = new On3dPoint(p); return true; }
    internal override bool SetEndPoint(On3dPoint p) { m_pline[m_pline.Count() - 1] = new On3dPoint(p); return true; }
  }

  public interface IOnPolyCurve : IOnCurve
  {
    int Count();
    OnCurve SegmentCurve(int i);
    IOnCurve[] SegmentCurves();
  }

  /// <summary>Segment i covers [m_t[i], m_t[i+1]], mapped linearly onto its own domain.</summary>
  public class OnPolyCurve : OnCurve, IOnPolyCurve
  {
    public static readonly OnClassId m_ON_PolyCurve_class_id = new OnClassId(typeof(OnPolyCurve));
    List<OnCurve> m_segment = new List<OnCurve>();
    List<double> m_t = new List<double>();

    public OnPolyCurve() { }
    /// <summary>
    /// The capacity is ignored in this stub. In openNURBS it only reserves room for segments, so
    /// both give an empty curve.
    /// </summary>
    public OnPolyCurve(int capacity) { }
    public OnPolyCurve(OnPolyCurve c)
    {
      foreach (OnCurve s in c.m_segment) m_segment.Add(s.DuplicateCurve());
      m_t = new List<double>(c.m_t);
    }

    public static IOnPolyCurve ConstCast(IOnObject o) { return o as IOnPolyCurve; }

    public int Count() { return m_segment.Count; }
    public OnCurve SegmentCurve(int i) { return m_segment[i]; }
    public IOnCurve[] SegmentCurves() { return m_segment.ToArray(); }

    public bool Append(OnCurve c)
    {
      if (c == null) return false;
      OnInterval d = c.Domain();
      if (m_t.Count == 0) m_t.Add(d[0]);
      m_segment.Add(c);
      m_t.Add(m_t[m_t.Count - 1] + d.Length());
      return true;
    }

    /// <summary>Appends the curve after moving its start onto the current end.</summary>
    public bool AppendAndMatch(OnCurve c)
    {
      if (c == null) return false;
      if (m_segment.Count > 0)
      {
        On3dPoint e = PointAtEnd();
        if (e.DistanceTo(c.PointAtStart()) > 0.0 && !c.SetStartPoint(e))
        {
          OnNurbsCurve n = c.NurbsCurve();
          n.SetStartPoint(e);
          c = n;
        }
      }
      return Append(c);
    }

    public override bool IsValid() { return m_segment.Count > 0 && base.IsValid(); }
    public override OnInterval Domain() { return m_t.Count == 0 ? new OnInterval(0, 0) : new OnInterval(m_t[0], m_t[m_t.Count - 1]); }
    public override bool SetDomain(double t0, double t1)
    {
      if (!(t0 < t1) || m_t.Count == 0) return false;
      OnInterval d = Domain();
      m_t = m_t.Select(x => t0 + (x - d[0]) * (t1 - t0) / d.Length()).ToList();
      return true;
    }
    double SegmentParameter(int i, double t)
    {
      OnInterval sd = m_segment[i].Domain();
      return sd.ParameterAt((t - m_t[i]) / (m_t[i + 1] - m_t[i]));
    }
    double PolyParameter(int i, double s)
    {
      OnInterval sd = m_segment[i].Domain();
      return m_t[i] + sd.NormalizedParameterAt(s) * (m_t[i + 1] - m_t[i]);
    }
    public override void Evaluate(double t, bool fromLeft, out On3dPoint p, out On3dVector d1, out On3dVector d2)
    {
      int i = FindSpan(m_t, t, fromLeft);
      double k = m_segment[i].Domain().Length() / (m_t[i + 1] - m_t[i]);
      m_segment[i].Evaluate(SegmentParameter(i, t), fromLeft, out p, out d1, out d2);
      d1 = d1 * k; d2 = d2 * (k * k);
    }
    public override double[] SpanBreaks()
    {
      List<double> b = new List<double>();
      for (int i = 0; i < m_segment.Count; i++)
        foreach (double s in m_segment[i].SpanBreaks())
        {
          double t = PolyParameter(i, s);
          if (b.Count == 0 || t > b[b.Count - 1]) b.Add(t);
        }
      return b.ToArray();
    }
    public override bool Trim(OnInterval d)
    {
      if (!(d[0] < d[1])) return false;
      List<OnCurve> segs = new List<OnCurve>(); List<double> ts = new List<double>();
      for (int i = 0; i < m_segment.Count; i++)
      {
        double a = Math.Max(d[0], m_t[i]), b = Math.Min(d[1], m_t[i + 1]);
        if (b - a <= 1e-14 * Math.Max(1.0, Math.Abs(b))) continue;
        OnCurve s = m_segment[i].DuplicateCurve();
        if (a > m_t[i] || b < m_t[i + 1]) s.Trim(new OnInterval(SegmentParameter(i, a), SegmentParameter(i, b)));
        if (ts.Count == 0) ts.Add(a);
        segs.Add(s); ts.Add(b);
      }
      if (segs.Count == 0) return false;
      m_segment = segs; m_t = ts;
      return true;
    }
    public override bool Reverse()
    {
      foreach (OnCurve s in m_segment) s.Reverse();
      m_segment.Reverse();
      m_t = m_t.Select(x => -x).Reverse().ToList();
      return true;
    }
    public override bool Transform(OnXform x)
    {
      for (int i = 0; i < m_segment.Count; i++)
        if (!m_segment[i].Transform(x))
        {
          OnNurbsCurve n = m_segment[i].NurbsCurve();
          if (!n.Transform(x)) return false;
          m_segment[i] = n;
        }
      return true;
    }
    public override OnCurve DuplicateCurve() { return new OnPolyCurve(this); }
    /// <summary>One NURBS of the highest segment degree, each segment keeping its part of the domain.</summary>
    public override OnNurbsCurve NurbsCurve()
    {
      List<OnNurbsCurve> parts = new List<OnNurbsCurve>();
      for (int i = 0; i < m_segment.Count; i++)
      {
        OnNurbsCurve n = m_segment[i].NurbsCurve();
        n.SetDomain(m_t[i], m_t[i + 1]);
        parts.Add(n);
      }
      return OnNurbsCurve.JoinSpans(parts);
    }
    public override int IsPolyline(ArrayOn3dPoint points)
    {
      List<On3dPoint> pts = new List<On3dPoint>();
      foreach (OnCurve s in m_segment)
      {
        ArrayOn3dPoint sp = new ArrayOn3dPoint();
        if (s.IsPolyline(sp) == 0) return 0;
        foreach (On3dPoint p in sp) if (pts.Count == 0 || pts[pts.Count - 1].DistanceTo(p) > 0.0) pts.Add(p);
      }
      if (points != null) { points.Empty(); foreach (On3dPoint p in pts) points.Append(p); }
      return pts.Count;
    }
    public override bool ChangeClosedCurveSeam(double t)
    {
      OnInterval d = Domain();
      if (!IsClosed() || t <= d[0] || t >= d[1]) return IsClosed();
      OnPolyCurve a = new OnPolyCurve(this), b = new OnPolyCurve(this);
      a.Trim(new OnInterval(t, d[1])); b.Trim(new OnInterval(d[0], t));
      m_segment = a.m_segment.Concat(b.m_segment).ToList();
      m_t = new List<double>(a.m_t);
      for (int i = 1; i < b.m_t.Count; i++) m_t.Add(b.m_t[i] + d.Length());
      return true;
    }
    internal override bool SetStartPoint(On3dPoint p) { return m_segment.Count > 0 && m_segment[0].SetStartPoint(p); }
    internal override bool SetEndPoint(On3dPoint p) { return m_segment.Count > 0 && m_segment[m_segment.Count - 1].SetEndPoint(p); }
  }
}
