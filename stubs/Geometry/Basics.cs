// Stand-in for the geometry toolkit: points, vectors, intervals, point arrays, bounding boxes and
// the toolkit's utility functions. A small working replacement written from the plug-in's calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace RMA.OpenNURBS
{
  public class On3dPoint
  {
    public double x, y, z;
    public On3dPoint() { }
    public On3dPoint(double x, double y, double z) { this.x = x; this.y = y; this.z = z; }
    public On3dPoint(On3dPoint p) { x = p.x; y = p.y; z = p.z; }
    /// <summary>
    /// Only NaN and infinite coordinates fail this stub's check; openNURBS also counts a coordinate
    /// equal to ON_UNSET_VALUE as invalid, so an unset point passes here but not in the toolkit.
    /// </summary>
    public bool IsValid() { return !(double.IsNaN(x) || double.IsNaN(y) || double.IsNaN(z) || double.IsInfinity(x) || double.IsInfinity(y) || double.IsInfinity(z)); }
    public double DistanceTo(On3dPoint p) { return (this - p).Length(); }
    public static On3dVector operator -(On3dPoint a, On3dPoint b) { return new On3dVector(a.x - b.x, a.y - b.y, a.z - b.z); }
    public static On3dPoint operator +(On3dPoint a, On3dVector b) { return new On3dPoint(a.x + b.x, a.y + b.y, a.z + b.z); }
    public static On3dPoint operator -(On3dPoint a, On3dVector b) { return new On3dPoint(a.x - b.x, a.y - b.y, a.z - b.z); }
    public override string ToString() { return OnUtil.Fmt(x, y, z); }
  }

  public class On3dVector
  {
    public double x, y, z;
    public On3dVector() { }
    public On3dVector(double x, double y, double z) { this.x = x; this.y = y; this.z = z; }
    public On3dVector(On3dVector v) { x = v.x; y = v.y; z = v.z; }
    public double Length() { return Math.Sqrt(x * x + y * y + z * z); }
    public bool IsTiny() { return IsTiny(OnUtil.On_ZERO_TOLERANCE); }
    public bool IsTiny(double tol) { return Math.Abs(x) <= tol && Math.Abs(y) <= tol && Math.Abs(z) <= tol; }
    public bool Unitize()
    {
      double l = Length();
      if (l <= 0.0) return false;
      x /= l; y /= l; z /= l;
      return true;
    }
    public void Reverse() { x = -x; y = -y; z = -z; }
    public int IsParallelTo(On3dVector v) { return IsParallelTo(v, OnUtil.On_DEFAULT_ANGLE_TOLERANCE); }
    /// <summary>+1 for the same direction, -1 for the opposite one, 0 for neither (within the angle).</summary>
    public int IsParallelTo(On3dVector v, double angle_tolerance)
    {
      double l = Length() * v.Length();
      if (l <= 0.0) return 0;
      double cos = (this * v) / l;
      double c = Math.Cos(angle_tolerance);
      if (cos >= c) return 1;
      if (cos <= -c) return -1;
      return 0;
    }
    public static On3dVector operator +(On3dVector a, On3dVector b) { return new On3dVector(a.x + b.x, a.y + b.y, a.z + b.z); }
    public static On3dVector operator -(On3dVector a, On3dVector b) { return new On3dVector(a.x - b.x, a.y - b.y, a.z - b.z); }
    public static On3dVector operator -(On3dVector a) { return new On3dVector(-a.x, -a.y, -a.z); }
    public static On3dVector operator *(On3dVector a, double d) { return new On3dVector(a.x * d, a.y * d, a.z * d); }
    public static On3dVector operator *(double d, On3dVector a) { return a * d; }
    public static On3dVector operator /(On3dVector a, double d) { return new On3dVector(a.x / d, a.y / d, a.z / d); }
    /// <summary>Dot product.</summary>
    public static double operator *(On3dVector a, On3dVector b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
    public static bool operator ==(On3dVector a, On3dVector b)
    {
      if (ReferenceEquals(a, b)) return true;
      if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) return false;
      return a.x == b.x && a.y == b.y && a.z == b.z;
    }
    public static bool operator !=(On3dVector a, On3dVector b) { return !(a == b); }
    public override bool Equals(object obj) { return obj is On3dVector && this == (On3dVector)obj; }
    public override int GetHashCode() { return x.GetHashCode() ^ y.GetHashCode() ^ z.GetHashCode(); }
    public override string ToString() { return OnUtil.Fmt(x, y, z); }
  }

  public class On4dPoint
  {
    public double x, y, z, w;
    public On4dPoint() { }
    public On4dPoint(double x, double y, double z, double w) { this.x = x; this.y = y; this.z = z; this.w = w; }
  }

  public class On2dPoint
  {
    public double x, y;
    public On2dPoint(double x, double y) { this.x = x; this.y = y; }
  }

  public class OnInterval
  {
    double[] m_t = new double[2];
    public OnInterval() { }
    public OnInterval(double t0, double t1) { m_t[0] = t0; m_t[1] = t1; }
    public OnInterval(OnInterval i) { m_t[0] = i.m_t[0]; m_t[1] = i.m_t[1]; }
    public double this[int i] { get { return m_t[i]; } set { m_t[i] = value; } }
    public void set_m_t(int i, double t) { m_t[i] = t; }
    public double Min() { return Math.Min(m_t[0], m_t[1]); }
    public double Max() { return Math.Max(m_t[0], m_t[1]); }
    public double Mid() { return 0.5 * (m_t[0] + m_t[1]); }
    public double Length() { return m_t[1] - m_t[0]; }
    public bool IsIncreasing() { return m_t[0] < m_t[1]; }
    public bool MakeIncreasing()
    {
      if (m_t[0] > m_t[1]) { double t = m_t[0]; m_t[0] = m_t[1]; m_t[1] = t; }
      return m_t[0] < m_t[1];
    }
    /// <summary>Maps a normalized parameter (0 at the start, 1 at the end) into the interval.</summary>
    public double ParameterAt(double s) { return (1.0 - s) * m_t[0] + s * m_t[1]; }
    public OnInterval ParameterAt(OnInterval s) { return new OnInterval(ParameterAt(s[0]), ParameterAt(s[1])); }
    /// <summary>The inverse of ParameterAt.</summary>
    public double NormalizedParameterAt(double t) { return Length() == 0.0 ? 0.0 : (t - m_t[0]) / Length(); }
    public override string ToString() { return OnUtil.Num(m_t[0]) + " to " + OnUtil.Num(m_t[1]); }
  }

  /// <summary>A growable list of points.</summary>
  public class ArrayOn3dPoint : IEnumerable<On3dPoint>
  {
    protected List<On3dPoint> m_a = new List<On3dPoint>();
    public ArrayOn3dPoint() { }
    public ArrayOn3dPoint(IEnumerable<On3dPoint> pts) { foreach (On3dPoint p in pts) m_a.Add(new On3dPoint(p)); }
    public int Count() { return m_a.Count; }
    public On3dPoint First() { return m_a[0]; }
    public On3dPoint Last() { return m_a[m_a.Count - 1]; }
    public On3dPoint this[int i] { get { return m_a[i]; } set { m_a[i] = value; } }
    public void Append(On3dPoint p) { m_a.Add(new On3dPoint(p)); }
    public void Append(double x, double y, double z) { m_a.Add(new On3dPoint(x, y, z)); }
    public void Empty() { m_a.Clear(); }
    public IEnumerator<On3dPoint> GetEnumerator() { return m_a.GetEnumerator(); }
    IEnumerator IEnumerable.GetEnumerator() { return m_a.GetEnumerator(); }
  }

  public class On3dPointArray : ArrayOn3dPoint
  {
    public On3dPointArray() { }
    public On3dPointArray(IEnumerable<On3dPoint> pts) : base(pts) { }
  }

  public class ArrayOn2dPoint : IEnumerable<On2dPoint>
  {
    List<On2dPoint> m_a = new List<On2dPoint>();
    public int Count() { return m_a.Count; }
    public On2dPoint this[int i] { get { return m_a[i]; } }
    public void Append(double x, double y) { m_a.Add(new On2dPoint(x, y)); }
    public IEnumerator<On2dPoint> GetEnumerator() { return m_a.GetEnumerator(); }
    IEnumerator IEnumerable.GetEnumerator() { return m_a.GetEnumerator(); }
  }

  public class Arrayint : List<int> { }

  public interface IOnBoundingBox
  {
    On3dPoint Min();
    On3dPoint Max();
    bool IsValid();
  }

  public class OnBoundingBox : IOnBoundingBox
  {
    public On3dPoint m_min = new On3dPoint(1, 1, 1), m_max = new On3dPoint(-1, -1, -1);
    public OnBoundingBox() { }
    public OnBoundingBox(IEnumerable<On3dPoint> pts) { foreach (On3dPoint p in pts) Set(p, true); }
    public On3dPoint Min() { return m_min; }
    public On3dPoint Max() { return m_max; }
    public bool IsValid() { return m_min.x <= m_max.x && m_min.y <= m_max.y && m_min.z <= m_max.z; }
    public void Set(On3dPoint p, bool grow)
    {
      if (!grow || !IsValid()) { m_min = new On3dPoint(p); m_max = new On3dPoint(p); return; }
      m_min = new On3dPoint(Math.Min(m_min.x, p.x), Math.Min(m_min.y, p.y), Math.Min(m_min.z, p.z));
      m_max = new On3dPoint(Math.Max(m_max.x, p.x), Math.Max(m_max.y, p.y), Math.Max(m_max.z, p.z));
    }
    /// <summary>The eight corners.</summary>
    public On3dPoint[] Corners()
    {
      var c = new On3dPoint[8];
      for (int i = 0; i < 8; i++)
        c[i] = new On3dPoint((i & 1) == 0 ? m_min.x : m_max.x, (i & 2) == 0 ? m_min.y : m_max.y, (i & 4) == 0 ? m_min.z : m_max.z);
      return c;
    }
  }

  /// <summary>Holds the continuity kinds that discontinuity searches take.</summary>
  public static class IOn
  {
    /// <summary>
    /// C0: position; C1: tangent direction; a _locus kind also counts the end of a curve that is
    /// not periodic.
    /// </summary>
    public enum continuity { C0_continuous, C1_continuous, C0_locus_continuous, C1_locus_continuous }
  }

  public static class OnUtil
  {
    public const double On_DEGREES_TO_RADIANS = Math.PI / 180.0;
    /// <summary>
    /// This stub sets the zero tolerance to 1e-12, but openNURBS defines ON_ZERO_TOLERANCE as 2^-32
    /// (about 2.3e-10). As a result, IsTiny() without an argument and the parallel tests in both
    /// ON_Intersect overloads here accept much smaller values than the toolkit does.
    /// </summary>
    public const double On_ZERO_TOLERANCE = 1.0e-12;
    public const double On_SQRT_EPSILON = 1.490116119384765625e-8;
    public const double On_DEFAULT_ANGLE_TOLERANCE = Math.PI / 180.0;

    public static On3dVector ON_CrossProduct(On3dVector a, On3dVector b)
    {
      return new On3dVector(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
    }

    /// <summary>
    /// Intersects two unbounded lines: a and b are the parameters of the closest points on each.
    /// False when the lines are parallel.
    /// </summary>
    public static bool ON_Intersect(OnLine A, OnLine B, ref double a, ref double b)
    {
      On3dVector u = A.to - A.from, v = B.to - B.from, w = A.from - B.from;
      double uu = u * u, uv = u * v, vv = v * v, uw = u * w, vw = v * w;
      double det = uu * vv - uv * uv;
      if (Math.Abs(det) <= On_ZERO_TOLERANCE * uu * vv || uu == 0.0 || vv == 0.0) return false;
      a = (uv * vw - vv * uw) / det;
      b = (uu * vw - uv * uw) / det;
      return true;
    }

    /// <summary>Intersects an unbounded line with a plane; false when they are parallel.</summary>
    public static bool ON_Intersect(OnLine L, OnPlane P, ref double t)
    {
      On3dVector d = L.to - L.from;
      double dn = d * P.zaxis;
      double len = d.Length();
      if (len == 0.0 || Math.Abs(dn) <= On_ZERO_TOLERANCE * len) return false;
      t = ((P.origin - L.from) * P.zaxis) / dn;
      return true;
    }

    /// <summary>Joins curves whose ends meet within the tolerance into as few curves as can be.</summary>
    public static int ON_JoinCurves(OnCurve[] curves, out OnCurve[] joined, double tolerance)
    {
      joined = CurveJoin.Join(curves, tolerance);
      return joined == null ? 0 : joined.Length;
    }

    internal static string Num(double d)
    {
      if (Math.Abs(d) < 5e-5) d = 0.0;
      return d.ToString("0.####", System.Globalization.CultureInfo.InvariantCulture);
    }
    internal static string Fmt(double x, double y, double z) { return "(" + Num(x) + "," + Num(y) + "," + Num(z) + ")"; }
  }
}
