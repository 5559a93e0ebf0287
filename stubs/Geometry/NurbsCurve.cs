// Stand-in for the geometry toolkit: NURBS curves (rational or not, clamped or periodic). A small
// working replacement written from the plug-in's calls. Knots follow the toolkit's count of
// order + cv_count - 2 (no superfluous end knots); inside, a full vector U with one more knot at
// each end is kept.
using System;
using System.Collections.Generic;
using System.Linq;

namespace RMA.OpenNURBS
{
  /// <summary>
  /// Keeps a NURBS curve as a full knot vector, with one extra knot at each end, and stores every
  /// control point as four homogeneous numbers. Points and derivatives come from the basis-function
  /// derivatives on the span that holds the parameter. Trimming and setting end points first insert
  /// knots until the curve is clamped at its new ends, and seam changes trim copies the same way.
  /// Raising the degree splits the curve into Bezier pieces. Joining raises every piece to the
  /// highest degree, then chains their control points and knots, scaling each piece's weights to
  /// meet the previous piece's last weight.
  /// </summary>
  public interface IOnNurbsCurve : IOnCurve
  {
    int Degree();
    int IsPolyline(ArrayOn3dPoint points);
  }

  public class OnNurbsCurve : OnCurve, IOnNurbsCurve
  {
    public static readonly OnClassId m_ON_NurbsCurve_class_id = new OnClassId(typeof(OnNurbsCurve));
    /// <summary>
    /// The dimension is stored but never changes the storage: every control point here holds x, y,
    /// z and a weight, so a two-dimensional curve still carries a z coordinate and a non-rational
    /// curve a weight of 1. This is unlike OpenNURBS, where each control point is m_dim numbers
    /// long, plus one for the weight only when the curve is rational.
    /// </summary>
    public int m_dim = 3;
    public bool m_is_rat;
    public int m_order;
    public int m_cv_count;
    double[] U = new double[0];          // full knot vector, m_cv_count + m_order long
    double[][] CV = new double[0][];     // homogeneous x*w, y*w, z*w, w

    public OnNurbsCurve() { }
    public OnNurbsCurve(int dim, bool rational, int order, int cv_count) { Create(dim, rational, order, cv_count); }
    public OnNurbsCurve(OnNurbsCurve c) { CopyFrom(c); }

    public static IOnNurbsCurve ConstCast(IOnObject o) { return o as IOnNurbsCurve; }

    public bool Create(int dim, bool rational, int order, int cv_count)
    {
      m_dim = dim; m_is_rat = rational; m_order = order; m_cv_count = cv_count;
      U = new double[order + cv_count];
      CV = new double[cv_count][];
      for (int i = 0; i < cv_count; i++) CV[i] = new double[] { 0, 0, 0, 1 };
      return order >= 2 && cv_count >= order;
    }

    public void CopyFrom(OnNurbsCurve c)
    {
      m_dim = c.m_dim; m_is_rat = c.m_is_rat; m_order = c.m_order; m_cv_count = c.m_cv_count;
      U = (double[])c.U.Clone();
      CV = c.CV.Select(v => (double[])v.Clone()).ToArray();
    }

    public int Degree() { return m_order - 1; }
    public int KnotCount() { return m_order + m_cv_count - 2; }
    public bool SetKnot(int i, double k)
    {
      U[i + 1] = k;
      if (i == 0) U[0] = k;
      if (i == KnotCount() - 1) U[U.Length - 1] = k;
      return true;
    }
    public bool SetCV(int i, On3dPoint p)
    {
      CV[i] = new double[] { p.x, p.y, p.z, 1.0 };
      return true;
    }
    public bool SetCV(int i, On4dPoint p)
    {
      CV[i] = new double[] { p.x, p.y, p.z, p.w };
      if (p.w != 1.0) m_is_rat = true;
      return true;
    }
    /// <summary>The homogeneous control point: x, y and z are already multiplied by the weight.</summary>
    public bool GetCV(int i, ref On4dPoint p)
    {
      if (p == null) p = new On4dPoint();
      p.x = CV[i][0]; p.y = CV[i][1]; p.z = CV[i][2]; p.w = CV[i][3];
      return true;
    }
    public On3dPoint PointOfCV(int i) { double w = CV[i][3]; return new On3dPoint(CV[i][0] / w, CV[i][1] / w, CV[i][2] / w); }

    public override bool IsValid()
    {
      if (m_order < 2 || m_cv_count < m_order || U.Length != m_order + m_cv_count) return false;
      for (int i = 1; i < U.Length; i++) if (U[i] < U[i - 1]) return false;
      foreach (double[] c in CV) if (!(c[3] > 0.0) || c.Any(double.IsNaN)) return false;
      return Domain().IsIncreasing();
    }

    public override OnInterval Domain() { int p = Degree(); return new OnInterval(U[p], U[m_cv_count]); }
    public override bool SetDomain(double t0, double t1)
    {
      if (!(t0 < t1)) return false;
      OnInterval d = Domain();
      for (int i = 0; i < U.Length; i++) U[i] = t0 + (U[i] - d[0]) * (t1 - t0) / d.Length();
      return true;
    }

    public override double[] SpanBreaks()
    {
      List<double> b = new List<double>();
      for (int i = Degree(); i <= m_cv_count; i++) if (b.Count == 0 || U[i] > b[b.Count - 1]) b.Add(U[i]);
      return b.ToArray();
    }
    protected override int SamplesPerSpan() { return Degree() == 1 && !m_is_rat ? 1 : 16; }

    int SpanIndex(double t, bool fromLeft)
    {
      int p = Degree(), n = m_cv_count;
      if (t >= U[n]) { int k = n - 1; while (k > p && U[k] >= U[n]) k--; return k; }
      if (t <= U[p]) { int k = p; while (k < n - 1 && U[k + 1] <= U[p]) k++; return k; }
      for (int k = p; k < n; k++)
      {
        if (fromLeft ? (U[k] < t && t <= U[k + 1]) : (U[k] <= t && t < U[k + 1])) return k;
      }
      return n - 1;
    }

    /// <summary>
    /// Basis functions of degree p on span k of the full knot vector U and their first nd
    /// derivatives (ders[d][j] for N_{k-p+j}).
    /// </summary>
    internal static double[][] BasisDerivatives(double[] U, int p, int k, double u, int nd)
    {
      double[,] ndu = new double[p + 1, p + 1];
      double[] left = new double[p + 1], right = new double[p + 1];
      ndu[0, 0] = 1.0;
      for (int j = 1; j <= p; j++)
      {
        left[j] = u - U[k + 1 - j]; right[j] = U[k + j] - u;
        double saved = 0.0;
        for (int r = 0; r < j; r++)
        {
          ndu[j, r] = right[r + 1] + left[j - r];
          double temp = ndu[j, r] == 0.0 ? 0.0 : ndu[r, j - 1] / ndu[j, r];
          ndu[r, j] = saved + right[r + 1] * temp;
          saved = left[j - r] * temp;
        }
        ndu[j, j] = saved;
      }
      double[][] ders = new double[nd + 1][];
      for (int d = 0; d <= nd; d++) ders[d] = new double[p + 1];
      for (int j = 0; j <= p; j++) ders[0][j] = ndu[j, p];
      double[,] a = new double[2, p + 1];
      for (int r = 0; r <= p; r++)
      {
        int s1 = 0, s2 = 1; a[0, 0] = 1.0;
        for (int kk = 1; kk <= nd; kk++)
        {
          double d = 0.0; int rk = r - kk, pk = p - kk;
          if (r >= kk) { a[s2, 0] = ndu[pk + 1, rk] == 0.0 ? 0.0 : a[s1, 0] / ndu[pk + 1, rk]; d = a[s2, 0] * ndu[rk, pk]; }
          int j1 = rk >= -1 ? 1 : -rk, j2 = (r - 1 <= pk) ? kk - 1 : p - r;
          for (int j = j1; j <= j2; j++)
          {
            a[s2, j] = ndu[pk + 1, rk + j] == 0.0 ? 0.0 : (a[s1, j] - a[s1, j - 1]) / ndu[pk + 1, rk + j];
            d += a[s2, j] * ndu[rk + j, pk];
          }
          if (r <= pk) { a[s2, kk] = ndu[pk + 1, r] == 0.0 ? 0.0 : -a[s1, kk - 1] / ndu[pk + 1, r]; d += a[s2, kk] * ndu[r, pk]; }
          ders[kk][r] = d;
          int tmp = s1; s1 = s2; s2 = tmp;
        }
      }
      int f = p;
      for (int kk = 1; kk <= nd; kk++) { for (int j = 0; j <= p; j++) ders[kk][j] *= f; f *= (p - kk); }
      return ders;
    }

    public override void Evaluate(double t, bool fromLeft, out On3dPoint pt, out On3dVector d1, out On3dVector d2)
    {
      int p = Degree(), k = SpanIndex(t, fromLeft);
      double[][] N = BasisDerivatives(U, p, k, t, Math.Min(2, p));
      double[][] A = new double[3][];
      for (int d = 0; d < 3; d++)
      {
        A[d] = new double[4];
        if (d > p) continue;
        for (int j = 0; j <= p; j++) for (int c = 0; c < 4; c++) A[d][c] += N[d][j] * CV[k - p + j][c];
      }
      double w = A[0][3], w1 = A[1][3], w2 = A[2][3];
      On3dVector C0 = new On3dVector(A[0][0] / w, A[0][1] / w, A[0][2] / w);
      On3dVector C1 = (new On3dVector(A[1][0], A[1][1], A[1][2]) - C0 * w1) / w;
      On3dVector C2 = (new On3dVector(A[2][0], A[2][1], A[2][2]) - C1 * (2.0 * w1) - C0 * w2) / w;
      pt = new On3dPoint(C0.x, C0.y, C0.z);
      d1 = C1; d2 = C2;
    }

    int Multiplicity(double u)
    {
      double tol = 1e-13 * Math.Max(1.0, Math.Abs(u));
      return U.Count(x => Math.Abs(x - u) <= tol);
    }

    /// <summary>Inserts the knot once (Boehm); the shape does not change.</summary>
    public void InsertKnot(double u)
    {
      int p = Degree(), n = m_cv_count, s = Multiplicity(u);
      int k = p;
      for (int i = p; i < n + p; i++) if (U[i] <= u) k = i;
      if (k > n) k = n;
      double[][] Q = new double[n + 1][];
      for (int i = 0; i <= n; i++)
      {
        if (i <= k - p) Q[i] = (double[])CV[i].Clone();
        else if (i >= k - s + 1) Q[i] = (double[])CV[i - 1].Clone();
        else
        {
          double a = (u - U[i]) / (U[i + p] - U[i]);
          Q[i] = new double[4];
          for (int c = 0; c < 4; c++) Q[i][c] = a * CV[i][c] + (1.0 - a) * CV[i - 1][c];
        }
      }
      List<double> nu = U.ToList();
      nu.Insert(k + 1, u);
      U = nu.ToArray(); CV = Q; m_cv_count = n + 1;
    }

    void SnapKnots(double u)
    {
      double tol = 1e-13 * Math.Max(1.0, Math.Abs(u));
      for (int i = 0; i < U.Length; i++) if (Math.Abs(U[i] - u) <= tol) U[i] = u;
    }

    public override bool Trim(OnInterval d)
    {
      double d0 = d[0], d1 = d[1];
      if (!(d0 < d1)) return false;
      int p = Degree();
      SnapKnots(d0); SnapKnots(d1);
      while (Multiplicity(d0) < p) InsertKnot(d0);
      while (Multiplicity(d1) < p) InsertKnot(d1);
      int b = Array.FindLastIndex(U, x => x == d0), c = Array.FindIndex(U, x => x == d1);
      if (b < 0 || c < 0) return false;
      int first = b - p, count = c - b + p;
      List<double> nu = new List<double>();
      for (int i = 0; i <= p; i++) nu.Add(d0);
      for (int i = b + 1; i < c; i++) nu.Add(U[i]);
      for (int i = 0; i <= p; i++) nu.Add(d1);
      CV = CV.Skip(first).Take(count).Select(v => (double[])v.Clone()).ToArray();
      m_cv_count = count; U = nu.ToArray();
      return true;
    }

    public override bool Reverse()
    {
      CV = CV.Reverse().ToArray();
      U = U.Reverse().Select(x => -x).ToArray();
      return true;
    }

    public override bool Transform(OnXform x)
    {
      for (int i = 0; i < m_cv_count; i++)
      {
        double w = CV[i][3];
        On3dPoint q = x.Apply(PointOfCV(i));
        CV[i] = new double[] { q.x * w, q.y * w, q.z * w, w };
      }
      return true;
    }

    public override OnCurve DuplicateCurve() { return new OnNurbsCurve(this); }
    public override OnNurbsCurve NurbsCurve() { return new OnNurbsCurve(this); }

    public override bool IsPeriodic()
    {
      int p = Degree(), n = m_cv_count;
      if (p < 2 || n < 2 * p) return false;
      for (int i = 0; i < p; i++)
        for (int c = 0; c < 4; c++) if (Math.Abs(CV[i][c] - CV[n - p + i][c]) > 1e-12 * Math.Max(1.0, Math.Abs(CV[i][c]))) return false;
      // The knot spacing must wrap around too (the extra end knots of U take no part).
      for (int i = 1; i < 2 * p - 1; i++)
        if (Math.Abs((U[i + 1] - U[i]) - (U[n - p + i + 1] - U[n - p + i])) > 1e-12 * Math.Max(1.0, Math.Abs(U[i]))) return false;
      return U[p] < U[p + 1] || U[n - 1] < U[n];
    }

    public override int IsPolyline(ArrayOn3dPoint points)
    {
      if (Degree() != 1) return 0;
      if (points != null) { points.Empty(); for (int i = 0; i < m_cv_count; i++) points.Append(PointOfCV(i)); }
      return m_cv_count;
    }

    /// <summary>Control points clamped at both ends, knots 0, 1, 2 ...</summary>
    public bool CreateClampedUniformNurbs(int dim, int order, On3dPoint[] points)
    {
      int n = points.Length, p = order - 1;
      if (order < 2 || n < order) return false;
      Create(dim, false, order, n);
      for (int i = 0; i < n; i++) SetCV(i, points[i]);
      for (int i = 0; i < U.Length; i++) U[i] = Math.Min(Math.Max(i - p, 0), n - p);
      return true;
    }

    /// <summary>A closed periodic curve: the first degree points repeat at the end, uniform knots.</summary>
    public bool CreatePeriodicUniformNurbs(int dim, int order, On3dPoint[] points)
    {
      int n0 = points.Length, p = order - 1;
      if (order < 2 || n0 < order - 1 || n0 < 2) return false;
      Create(dim, false, order, n0 + p);
      for (int i = 0; i < n0 + p; i++) SetCV(i, points[i % n0]);
      for (int i = 0; i < U.Length; i++) U[i] = i - p;
      return true;
    }

    /// <summary>The rational quadratic form of an arc, in pieces of at most a quarter turn.</summary>
    public static OnNurbsCurve FromArc(OnArc arc)
    {
      double a0 = arc.m_angle[0], a1 = arc.m_angle[1];
      int segs = Math.Max(1, (int)Math.Ceiling((a1 - a0) / (0.5 * Math.PI) - 1e-9));
      double da = (a1 - a0) / segs, w = Math.Cos(0.5 * da);
      OnNurbsCurve c = new OnNurbsCurve(3, true, 3, 2 * segs + 1);
      for (int i = 0; i <= segs; i++)
      {
        c.SetCV(2 * i, arc.PointAt(a0 + i * da));
        if (i < segs)
        {
          double am = a0 + (i + 0.5) * da;
          On3dPoint m = arc.plane.PointAt(arc.radius * Math.Cos(am) / w, arc.radius * Math.Sin(am) / w);
          c.CV[2 * i + 1] = new double[] { m.x * w, m.y * w, m.z * w, w };
        }
      }
      List<double> u = new List<double> { a0, a0, a0 };
      for (int i = 1; i < segs; i++) { u.Add(a0 + i * da); u.Add(a0 + i * da); }
      u.AddRange(new[] { a1, a1, a1 });
      c.U = u.ToArray();
      return c;
    }

    /// <summary>Raises the degree by one through Bezier pieces; the shape does not change.</summary>
    public void IncreaseDegree()
    {
      OnInterval d = Domain();
      Trim(d);
      int p = Degree();
      double[] breaks = SpanBreaks();
      foreach (double b in breaks.Skip(1).Take(breaks.Length - 2)) while (Multiplicity(b) < p) InsertKnot(b);
      int segs = breaks.Length - 1;
      List<double[]> Q = new List<double[]>();
      for (int s = 0; s < segs; s++)
      {
        double[][] P = Enumerable.Range(0, p + 1).Select(j => CV[s * p + j]).ToArray();
        for (int i = (s == 0 ? 0 : 1); i <= p + 1; i++)
        {
          double a = (double)i / (p + 1);
          double[] q = new double[4];
          for (int c = 0; c < 4; c++) q[c] = (i > 0 ? a * P[i - 1][c] : 0.0) + (i <= p ? (1.0 - a) * P[i][c] : 0.0);
          Q.Add(q);
        }
      }
      List<double> u = new List<double>();
      for (int i = 0; i < p + 2; i++) u.Add(breaks[0]);
      for (int s = 1; s < segs; s++) for (int i = 0; i < p + 1; i++) u.Add(breaks[s]);
      for (int i = 0; i < p + 2; i++) u.Add(breaks[segs]);
      m_order = p + 2; CV = Q.ToArray(); m_cv_count = CV.Length; U = u.ToArray();
    }

    /// <summary>Joins pieces whose domains follow each other into one NURBS of the highest degree.</summary>
    public static OnNurbsCurve JoinSpans(List<OnNurbsCurve> parts)
    {
      if (parts.Count == 0) return null;
      int p = parts.Max(c => c.Degree());
      List<OnNurbsCurve> cs = new List<OnNurbsCurve>();
      foreach (OnNurbsCurve part in parts)
      {
        OnNurbsCurve c = new OnNurbsCurve(part);
        c.Trim(c.Domain());
        while (c.Degree() < p) c.IncreaseDegree();
        cs.Add(c);
      }
      OnNurbsCurve r = new OnNurbsCurve();
      r.m_order = p + 1; r.m_is_rat = cs.Any(c => c.m_is_rat);
      List<double[]> cv = new List<double[]>();
      List<double> u = new List<double>();
      for (int i = 0; i <= p; i++) u.Add(cs[0].U[0]);
      for (int j = 0; j < cs.Count; j++)
      {
        OnNurbsCurve c = cs[j];
        double scale = 1.0;
        if (j > 0) scale = cv[cv.Count - 1][3] / c.CV[0][3];
        for (int i = (j == 0 ? 0 : 1); i < c.m_cv_count; i++) cv.Add(c.CV[i].Select(x => x * scale).ToArray());
        for (int i = p + 1; i < c.m_cv_count; i++) u.Add(c.U[i]);
        double end = c.U[c.m_cv_count];
        for (int i = 0; i < (j + 1 < cs.Count ? p : p + 1); i++) u.Add(end);
      }
      r.CV = cv.ToArray(); r.m_cv_count = cv.Count; r.U = u.ToArray();
      return r;
    }

    public override bool ChangeClosedCurveSeam(double t)
    {
      OnInterval d = Domain();
      if (!IsClosed()) return false;
      if (t <= d[0] || t >= d[1]) return true;
      OnNurbsCurve a = new OnNurbsCurve(this), b = new OnNurbsCurve(this);
      a.Trim(new OnInterval(t, d[1])); b.Trim(new OnInterval(d[0], t));
      b.SetDomain(d[1], d[1] + (t - d[0]));
      CopyFrom(JoinSpans(new List<OnNurbsCurve> { a, b }));
      return true;
    }

    internal override bool SetStartPoint(On3dPoint p)
    {
      Trim(Domain());
      double w = CV[0][3];
      CV[0] = new double[] { p.x * w, p.y * w, p.z * w, w };
      return true;
    }
    internal override bool SetEndPoint(On3dPoint p)
    {
      Trim(Domain());
      double w = CV[m_cv_count - 1][3];
      CV[m_cv_count - 1] = new double[] { p.x * w, p.y * w, p.z * w, w };
      return true;
    }
  }
}
