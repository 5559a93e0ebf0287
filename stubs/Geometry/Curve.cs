// Stand-in for the geometry toolkit: the object and curve bases, with the numeric work that every
// curve kind shares (lengths, arc-length points, closest points, discontinuities, planarity,
// conversions). A small working replacement written from the plug-in's calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace RMA.OpenNURBS
{
  /// <summary>Names a class for IsKindOf.</summary>
  public sealed class OnClassId
  {
    public readonly Type m_type;
    public OnClassId(Type t) { m_type = t; }
  }

  public interface IOnObject
  {
    bool IsKindOf(OnClassId id);
  }

  public abstract class OnObject : IOnObject
  {
    public bool IsKindOf(OnClassId id) { return id != null && id.m_type.IsInstanceOfType(this); }
  }

  public interface IOnCurve : IOnObject
  {
    OnInterval Domain();
    On3dPoint PointAt(double t);
    On3dPoint PointAtStart();
    On3dPoint PointAtEnd();
    On3dVector TangentAt(double t);
    bool IsClosed();
    bool IsPeriodic();
    bool IsValid();
    OnCurve DuplicateCurve();
    bool GetClosestPoint(On3dPoint p, ref double t);
    OnNurbsCurve NurbsCurve();
    OnNurbsCurve NurbsCurve(OnNurbsCurve dest, double tolerance, OnInterval subdomain);
    int IsPolyline(ArrayOn3dPoint points);
    bool GetNextDiscontinuity(IOn.continuity c, double t0, double t1, ref double t);
    OnBoundingBox BoundingBox();
  }

  public abstract partial class OnCurve : OnObject, IOnCurve
  {
    // ---- what each curve kind supplies ----
    public abstract OnInterval Domain();
    public abstract bool SetDomain(double t0, double t1);
    /// <summary>Point and first two derivatives; at a span break fromLeft picks the span that ends there.</summary>
    public abstract void Evaluate(double t, bool fromLeft, out On3dPoint p, out On3dVector d1, out On3dVector d2);
    /// <summary>The parameters where spans meet, the domain ends included, increasing.</summary>
    public abstract double[] SpanBreaks();
    public abstract bool Trim(OnInterval domain);
    public abstract bool Reverse();
    public abstract bool Transform(OnXform xform);
    public abstract OnCurve DuplicateCurve();
    /// <summary>The NURBS form over the whole domain, with the curve's domain.</summary>
    public abstract OnNurbsCurve NurbsCurve();
    public virtual bool IsValid() { OnInterval d = Domain(); return d.IsIncreasing(); }
    public virtual bool IsPeriodic() { return false; }
    public virtual bool IsArc() { return false; }
    /// <summary>Samples per span for the numeric searches.</summary>
    protected virtual int SamplesPerSpan() { return 24; }

    // ---- evaluation ----
    public On3dPoint PointAt(double t) { On3dPoint p; On3dVector a, b; Evaluate(t, false, out p, out a, out b); return p; }
    public On3dPoint PointAtStart() { return PointAt(Domain().Min()); }
    public On3dPoint PointAtEnd() { On3dPoint p; On3dVector a, b; Evaluate(Domain().Max(), true, out p, out a, out b); return p; }
    public On3dVector DerivativeAt(double t) { On3dPoint p; On3dVector a, b; Evaluate(t, t >= Domain().Max(), out p, out a, out b); return a; }

    public On3dVector TangentAt(double t) { return TangentAt(t, t >= Domain().Max()); }
    public On3dVector TangentAt(double t, bool fromLeft)
    {
      On3dPoint p; On3dVector d1, d2;
      Evaluate(t, fromLeft, out p, out d1, out d2);
      On3dVector v = new On3dVector(d1);
      // Where the first derivative vanishes the curve moves along the second one.
      if (d1.Length() < 1e-14 || !v.Unitize()) { v = new On3dVector(fromLeft ? -d2 : d2); v.Unitize(); }
      return v;
    }

    /// <summary>Points toward the centre of curvature; its length is the curvature.</summary>
    public On3dVector CurvatureAt(double t)
    {
      On3dPoint p; On3dVector d1, d2;
      Evaluate(t, t >= Domain().Max(), out p, out d1, out d2);
      double l2 = d1 * d1;
      if (l2 <= 0.0) return new On3dVector(0, 0, 0);
      On3dVector T = d1 / Math.Sqrt(l2);
      return (d2 - T * (d2 * T)) / l2;
    }

    /// <summary>Origin on the curve, x along the tangent, y toward the curvature (or any normal).</summary>
    public bool FrameAt(double t, ref OnPlane plane)
    {
      On3dVector T = TangentAt(t), K = CurvatureAt(t);
      On3dVector y = K.Length() > 1e-12 ? K : new OnPlane(new On3dPoint(0, 0, 0), T).xaxis;
      plane.Set(PointAt(t), T, y);
      return true;
    }

    public bool IsClosed()
    {
      return PointAtStart().DistanceTo(PointAtEnd()) <= 1e-10 * Math.Max(1.0, ScaleOf()) && !IsDegenerate();
    }

    bool IsDegenerate()
    {
      On3dPoint s = PointAtStart();
      foreach (double t in SamplesOver(Domain().Min(), Domain().Max())) if (PointAt(t).DistanceTo(s) > 1e-10) return false;
      return true;
    }

    double ScaleOf() { OnBoundingBox b = BoundingBox(); return b.Min().DistanceTo(b.Max()); }

    public int SpanCount() { return SpanBreaks().Length - 1; }

    public virtual OnBoundingBox BoundingBox()
    {
      OnBoundingBox box = new OnBoundingBox();
      OnNurbsCurve n = NurbsCurve();
      for (int i = 0; i < n.m_cv_count; i++) box.Set(n.PointOfCV(i), true);
      return box;
    }

    /// <summary>Sample parameters from t0 to t1 (both included), following the span breaks.</summary>
    public List<double> SamplesOver(double t0, double t1)
    {
      List<double> ts = new List<double>();
      double[] b = SpanBreaks();
      List<double> cuts = new List<double> { t0 };
      foreach (double x in b) if (x > t0 && x < t1) cuts.Add(x);
      cuts.Add(t1);
      int n = SamplesPerSpan();
      for (int i = 0; i + 1 < cuts.Count; i++)
        for (int k = 0; k < n; k++) ts.Add(cuts[i] + (cuts[i + 1] - cuts[i]) * k / n);
      ts.Add(t1);
      return ts;
    }

    // ---- length ----
    public bool GetLength(ref double length) { return GetLength(ref length, 1e-8, null); }
    public bool GetLength(ref double length, double fractional_tolerance, OnInterval sub)
    {
      double a = sub == null ? Domain().Min() : sub[0], b = sub == null ? Domain().Max() : sub[1];
      double sign = 1.0;
      if (a > b) { double x = a; a = b; b = x; sign = -1.0; }
      double sum = 0.0;
      double[] br = SpanBreaks();
      List<double> cuts = new List<double> { a };
      foreach (double x in br) if (x > a && x < b) cuts.Add(x);
      cuts.Add(b);
      for (int i = 0; i + 1 < cuts.Count; i++) sum += SpanLength(cuts[i], cuts[i + 1], Math.Max(fractional_tolerance, 1e-12), 0);
      length = sign * sum;
      return !double.IsNaN(sum);
    }

    static readonly double[] s_gx = { -0.9739065285171717, -0.8650633666889845, -0.6794095682990244, -0.4333953941292472, -0.1488743389816312, 0.1488743389816312, 0.4333953941292472, 0.6794095682990244, 0.8650633666889845, 0.9739065285171717 };
    static readonly double[] s_gw = { 0.0666713443086881, 0.1494513491505806, 0.2190863625159820, 0.2692667193099963, 0.2955242247147529, 0.2955242247147529, 0.2692667193099963, 0.2190863625159820, 0.1494513491505806, 0.0666713443086881 };

    double Gauss(double a, double b)
    {
      double h = 0.5 * (b - a), m = 0.5 * (a + b), s = 0.0;
      for (int i = 0; i < 10; i++) s += s_gw[i] * DerivativeInside(m + h * s_gx[i], a, b).Length();
      return s * h;
    }

    On3dVector DerivativeInside(double t, double a, double b)
    {
      On3dPoint p; On3dVector d1, d2;
      Evaluate(t, t >= b, out p, out d1, out d2);
      return d1;
    }

    double SpanLength(double a, double b, double tol, int depth)
    {
      if (b <= a) return 0.0;
      double whole = Gauss(a, b), m = 0.5 * (a + b);
      double halves = Gauss(a, m) + Gauss(m, b);
      if (depth > 14 || Math.Abs(whole - halves) <= tol * Math.Max(halves, 1e-300)) return halves;
      return SpanLength(a, m, tol, depth + 1) + SpanLength(m, b, tol, depth + 1);
    }

    /// <summary>The parameter at a fraction s (0..1) of the length.</summary>
    public bool GetNormalizedArcLengthPoint(double s, ref double t)
    {
      OnInterval d = Domain();
      double total = 0.0;
      if (!GetLength(ref total)) return false;
      if (s <= 0.0) { t = d.Min(); return true; }
      if (s >= 1.0) { t = d.Max(); return true; }
      if (total <= 0.0) { t = d.ParameterAt(s); return true; }
      double target = s * total;
      double[] br = SpanBreaks();
      double acc = 0.0;
      for (int i = 0; i + 1 < br.Length; i++)
      {
        double l = SpanLength(br[i], br[i + 1], 1e-12, 0);
        if (acc + l >= target || i + 2 == br.Length)
        {
          double lo = br[i], hi = br[i + 1], want = target - acc;
          for (int k = 0; k < 200 && hi - lo > 1e-15 * Math.Max(1.0, Math.Abs(hi)); k++)
          {
            double mid = 0.5 * (lo + hi);
            if (SpanLength(br[i], mid, 1e-12, 0) < want) lo = mid; else hi = mid;
          }
          t = 0.5 * (lo + hi);
          return true;
        }
        acc += l;
      }
      t = d.Max();
      return true;
    }

    // ---- closest point ----
    public bool GetClosestPoint(On3dPoint p, ref double t) { return GetClosestPoint(p, ref t, 0.0); }
    public bool GetClosestPoint(On3dPoint p, ref double t, double maximum_distance)
    {
      OnInterval d = Domain();
      List<double> ts = SamplesOver(d.Min(), d.Max());
      double best = double.MaxValue, bt = d.Min();
      for (int i = 0; i < ts.Count; i++)
      {
        double dist = PointAt(ts[i]).DistanceTo(p);
        if (dist < best) { best = dist; bt = ts[i]; }
      }
      // Refine around every local minimum of the samples.
      for (int i = 0; i < ts.Count; i++)
      {
        double di = PointAt(ts[i]).DistanceTo(p);
        double dp = i > 0 ? PointAt(ts[i - 1]).DistanceTo(p) : double.MaxValue;
        double dn = i + 1 < ts.Count ? PointAt(ts[i + 1]).DistanceTo(p) : double.MaxValue;
        if (di > dp || di > dn) continue;
        double lo = i > 0 ? ts[i - 1] : ts[i], hi = i + 1 < ts.Count ? ts[i + 1] : ts[i];
        double r = RefineClosest(p, lo, hi);
        double dr = PointAt(r).DistanceTo(p);
        if (dr < best) { best = dr; bt = r; }
      }
      if (maximum_distance > 0.0 && best > maximum_distance) return false;
      t = bt;
      return true;
    }

    double RefineClosest(On3dPoint p, double lo, double hi)
    {
      // Golden-section search on the squared distance, then a few Newton steps.
      double g = 0.5 * (Math.Sqrt(5.0) - 1.0);
      double a = lo, b = hi;
      double c = b - g * (b - a), e = a + g * (b - a);
      double fc = PointAt(c).DistanceTo(p), fe = PointAt(e).DistanceTo(p);
      for (int k = 0; k < 100 && b - a > 1e-15 * Math.Max(1.0, Math.Abs(b)); k++)
      {
        if (fc < fe) { b = e; e = c; fe = fc; c = b - g * (b - a); fc = PointAt(c).DistanceTo(p); }
        else { a = c; c = e; fc = fe; e = a + g * (b - a); fe = PointAt(e).DistanceTo(p); }
      }
      double t = 0.5 * (a + b);
      for (int k = 0; k < 5; k++)
      {
        On3dPoint q; On3dVector d1, d2;
        Evaluate(t, false, out q, out d1, out d2);
        On3dVector w = q - p;
        double f = w * d1, df = d1 * d1 + w * d2;
        if (df <= 0.0) break;
        double tn = t - f / df;
        if (tn < lo || tn > hi) break;
        if (PointAt(tn).DistanceTo(p) > PointAt(t).DistanceTo(p)) break;
        t = tn;
      }
      return t;
    }

    // ---- continuity ----
    /// <summary>
    /// Finds the first discontinuity of the kind after t0 and up to t1 and returns it in t; t is
    /// left alone when there is none.
    /// </summary>
    public bool GetNextDiscontinuity(IOn.continuity c, double t0, double t1, ref double t)
    {
      OnInterval d = Domain();
      bool locus = c == IOn.continuity.C0_locus_continuous || c == IOn.continuity.C1_locus_continuous;
      bool tangent = c == IOn.continuity.C1_continuous || c == IOn.continuity.C1_locus_continuous;
      foreach (double x in SpanBreaks())
      {
        if (x <= t0 || x > t1) continue;
        if (x >= d.Max())
        {
          if (locus && !IsPeriodic()) { t = x; return true; }
          continue;
        }
        On3dPoint pl, pr; On3dVector l1, l2, r1, r2;
        Evaluate(x, true, out pl, out l1, out l2);
        Evaluate(x, false, out pr, out r1, out r2);
        if (pl.DistanceTo(pr) > 1e-10) { t = x; return true; }
        if (tangent && TangentAt(x, true).IsParallelTo(TangentAt(x, false), 1e-6) != 1) { t = x; return true; }
      }
      return false;
    }

    // ---- shape tests ----
    /// <summary>The number of points of a polyline form (0 when the curve is not a polyline).</summary>
    public virtual int IsPolyline(ArrayOn3dPoint points) { return 0; }

    /// <summary>True when every point lies within the tolerance of one plane, which is written into plane.</summary>
    public bool IsPlanar(OnPlane plane, double tolerance)
    {
      OnInterval d = Domain();
      List<On3dPoint> pts = SamplesOver(d.Min(), d.Max()).Select(PointAt).ToList();
      if (IsClosed()) pts.RemoveAt(pts.Count - 1);
      OnPlane fit;
      if (!PlaneFit.Fit(pts, out fit)) return false;
      foreach (On3dPoint p in pts) if (fit.DistanceTo(p) > tolerance) return false;
      if (plane != null) plane.Set(fit);
      return true;
    }

    // ---- conversions ----
    public OnNurbsCurve NurbsCurve(OnNurbsCurve dest, double tolerance, OnInterval subdomain)
    {
      OnCurve c = DuplicateCurve();
      if (subdomain != null && (subdomain.Min() > Domain().Min() || subdomain.Max() < Domain().Max()))
        if (!c.Trim(new OnInterval(subdomain.Min(), subdomain.Max()))) return null;
      OnNurbsCurve n = c.NurbsCurve();
      if (dest == null) return n;
      dest.CopyFrom(n);
      return dest;
    }

    /// <summary>1 when the NURBS form has the curve's parametrization, 2 when only the shape is kept, 0 on failure.</summary>
    public int GetNurbForm(ref OnNurbsCurve nurbs, double tolerance, OnInterval subdomain)
    {
      if (nurbs == null) nurbs = new OnNurbsCurve();
      if (NurbsCurve(nurbs, tolerance, subdomain) == null) return 0;
      return IsArc() ? 2 : 1;
    }

    // ---- intersections and seams ----
    public int IntersectCurve(IOnCurve other, ref ArrayOnX_EVENT events, double tolerance)
    {
      if (events == null) events = new ArrayOnX_EVENT();
      return CurveIntersect.CurveCurve(this, (OnCurve)other, events, tolerance);
    }

    public int IntersectSelf(ref ArrayOnX_EVENT events, double tolerance)
    {
      if (events == null) events = new ArrayOnX_EVENT();
      return CurveIntersect.Self(this, events, tolerance);
    }

    public int IntersectSurface(OnSurface surface, ref ArrayOnX_EVENT events, double tolerance)
    {
      if (events == null) events = new ArrayOnX_EVENT();
      return CurveIntersect.CurveSurface(this, surface, events, tolerance);
    }

    /// <summary>Moves the start of a closed curve to t; the domain then starts at t.</summary>
    public virtual bool ChangeClosedCurveSeam(double t) { return false; }
  }
}
