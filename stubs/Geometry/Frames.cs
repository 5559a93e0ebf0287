// Stand-in for the geometry toolkit: planes, transforms, lines, circles, arcs, ellipses and
// spheres. A small working replacement written from the plug-in's calls.
using System;

namespace RMA.OpenNURBS
{
  public interface IOnPlane
  {
    On3dPoint origin { get; }
    On3dVector xaxis { get; }
    On3dVector yaxis { get; }
    On3dVector zaxis { get; }
  }

  /// <summary>An orthonormal frame; x, y and z are unit vectors.</summary>
  public class OnPlane : IOnPlane
  {
    public On3dPoint origin { get; set; }
    public On3dVector xaxis { get; set; }
    public On3dVector yaxis { get; set; }
    public On3dVector zaxis { get; set; }

    public OnPlane() { Set(new On3dPoint(0, 0, 0), new On3dVector(1, 0, 0), new On3dVector(0, 1, 0)); }
    public OnPlane(IOnPlane p) { Set(p); }
    public OnPlane(On3dPoint origin, On3dVector normal) { CreateFromNormal(origin, normal); }
    public OnPlane(On3dPoint origin, On3dVector x, On3dVector y) { Set(origin, x, y); }
    /// <summary>Origin at A, x axis toward B, C on the positive y side.</summary>
    public OnPlane(On3dPoint A, On3dPoint B, On3dPoint C)
    {
      On3dVector x = B - A;
      On3dVector z = OnUtil.ON_CrossProduct(x, C - A);
      Set(A, x, OnUtil.ON_CrossProduct(z, x));
    }

    public static OnPlane World_xy { get { return new OnPlane(); } }

    public void Set(IOnPlane p)
    {
      origin = new On3dPoint(p.origin); xaxis = new On3dVector(p.xaxis);
      yaxis = new On3dVector(p.yaxis); zaxis = new On3dVector(p.zaxis);
    }

    public void Set(On3dPoint o, On3dVector x, On3dVector y)
    {
      origin = new On3dPoint(o);
      xaxis = new On3dVector(x); xaxis.Unitize();
      yaxis = y - xaxis * (y * xaxis); yaxis.Unitize();
      zaxis = OnUtil.ON_CrossProduct(xaxis, yaxis); zaxis.Unitize();
    }

    public bool CreateFromNormal(On3dPoint o, On3dVector normal)
    {
      On3dVector z = new On3dVector(normal);
      if (!z.Unitize()) return false;
      On3dVector x = Math.Abs(z.z) > 1.0 - 1e-12 ? new On3dVector(1, 0, 0) : OnUtil.ON_CrossProduct(new On3dVector(0, 0, 1), z);
      Set(o, x, OnUtil.ON_CrossProduct(z, x));
      return true;
    }

    public On3dPoint PointAt(double u, double v) { return origin + xaxis * u + yaxis * v; }
    public On3dPoint PointAt(double u, double v, double w) { return origin + xaxis * u + yaxis * v + zaxis * w; }
    public On3dPoint ClosestPointTo(On3dPoint p) { double u = 0, v = 0; return ClosestPointTo(p, ref u, ref v); }
    public On3dPoint ClosestPointTo(On3dPoint p, ref double u, ref double v)
    {
      On3dVector d = p - origin;
      u = d * xaxis; v = d * yaxis;
      return PointAt(u, v);
    }
    /// <summary>Unsigned distance from the point to the plane.</summary>
    public double DistanceTo(On3dPoint p) { return Math.Abs((p - origin) * zaxis); }
    public double SignedDistanceTo(On3dPoint p) { return (p - origin) * zaxis; }
    public override string ToString() { return "plane o" + origin + " x" + xaxis + " y" + yaxis; }
  }

  /// <summary>A 4x4 affine transform applied as m * (x, y, z, 1).</summary>
  public class OnXform
  {
    public double[,] m = new double[4, 4];
    public OnXform() { Identity(); }
    public void Identity() { m = new double[4, 4]; for (int i = 0; i < 4; i++) m[i, i] = 1.0; }

    public void Scale(double x, double y, double z) { Identity(); m[0, 0] = x; m[1, 1] = y; m[2, 2] = z; }

    /// <summary>About the plane origin, maps the plane's x, y and z axes onto x1, y1 and z1.</summary>
    public void Shear(OnPlane plane, On3dVector x1, On3dVector y1, On3dVector z1)
    {
      // p' = o + L * F^T * (p - o): F^T gives the plane coordinates, L's columns are x1, y1, z1.
      OnXform lin = new OnXform(), inv = new OnXform();
      On3dVector[] c = { x1, y1, z1 }, a = { plane.xaxis, plane.yaxis, plane.zaxis };
      for (int j = 0; j < 3; j++)
      {
        lin.m[0, j] = c[j].x; lin.m[1, j] = c[j].y; lin.m[2, j] = c[j].z;
        inv.m[j, 0] = a[j].x; inv.m[j, 1] = a[j].y; inv.m[j, 2] = a[j].z;
      }
      On3dPoint o = plane.origin;
      OnXform t0 = new OnXform(); t0.m[0, 3] = -o.x; t0.m[1, 3] = -o.y; t0.m[2, 3] = -o.z;
      OnXform t1 = new OnXform(); t1.m[0, 3] = o.x; t1.m[1, 3] = o.y; t1.m[2, 3] = o.z;
      m = Mul(t1, Mul(lin, Mul(inv, t0))).m;
    }

    /// <summary>Maps a point given in plane1's frame onto the same coordinates in plane0's frame.</summary>
    public void ChangeBasis(IOnPlane plane0, IOnPlane plane1)
    {
      OnXform to1 = new OnXform();
      On3dVector[] a1 = { plane1.xaxis, plane1.yaxis, plane1.zaxis };
      for (int i = 0; i < 3; i++)
      {
        to1.m[i, 0] = a1[i].x; to1.m[i, 1] = a1[i].y; to1.m[i, 2] = a1[i].z;
        to1.m[i, 3] = -(a1[i].x * plane1.origin.x + a1[i].y * plane1.origin.y + a1[i].z * plane1.origin.z);
      }
      OnXform from0 = new OnXform();
      On3dVector[] a0 = { plane0.xaxis, plane0.yaxis, plane0.zaxis };
      for (int j = 0; j < 3; j++) { from0.m[0, j] = a0[j].x; from0.m[1, j] = a0[j].y; from0.m[2, j] = a0[j].z; }
      from0.m[0, 3] = plane0.origin.x; from0.m[1, 3] = plane0.origin.y; from0.m[2, 3] = plane0.origin.z;
      m = Mul(from0, to1).m;
    }

    /// <summary>Projects points straight onto the plane.</summary>
    public void PlanarProjection(IOnPlane plane)
    {
      Identity();
      On3dVector n = plane.zaxis;
      double[] z = { n.x, n.y, n.z };
      double d = new On3dVector(plane.origin.x, plane.origin.y, plane.origin.z) * n;
      for (int i = 0; i < 3; i++)
      {
        for (int j = 0; j < 3; j++) m[i, j] -= z[i] * z[j];
        m[i, 3] = d * z[i];
      }
    }

    public static OnXform Mul(OnXform a, OnXform b)
    {
      OnXform r = new OnXform();
      for (int i = 0; i < 4; i++)
        for (int j = 0; j < 4; j++)
        {
          double s = 0; for (int k = 0; k < 4; k++) s += a.m[i, k] * b.m[k, j];
          r.m[i, j] = s;
        }
      return r;
    }

    public On3dPoint Apply(On3dPoint p)
    {
      return new On3dPoint(m[0, 0] * p.x + m[0, 1] * p.y + m[0, 2] * p.z + m[0, 3],
                           m[1, 0] * p.x + m[1, 1] * p.y + m[1, 2] * p.z + m[1, 3],
                           m[2, 0] * p.x + m[2, 1] * p.y + m[2, 2] * p.z + m[2, 3]);
    }

    public On3dVector ApplyVector(On3dVector v)
    {
      return new On3dVector(m[0, 0] * v.x + m[0, 1] * v.y + m[0, 2] * v.z,
                            m[1, 0] * v.x + m[1, 1] * v.y + m[1, 2] * v.z,
                            m[2, 0] * v.x + m[2, 1] * v.y + m[2, 2] * v.z);
    }

    /// <summary>True when the transform keeps angles (a rotation, reflection or uniform scale plus a move).</summary>
    public bool IsSimilarity(out double scale)
    {
      On3dVector a = ApplyVector(new On3dVector(1, 0, 0)), b = ApplyVector(new On3dVector(0, 1, 0)), c = ApplyVector(new On3dVector(0, 0, 1));
      scale = a.Length();
      double tol = 1e-9 * Math.Max(1.0, scale);
      return scale > 0 && Math.Abs(b.Length() - scale) < tol && Math.Abs(c.Length() - scale) < tol &&
             Math.Abs(a * b) < tol * scale && Math.Abs(a * c) < tol * scale && Math.Abs(b * c) < tol * scale;
    }
  }

  public class OnLine
  {
    public On3dPoint from, to;
    public OnLine() { from = new On3dPoint(); to = new On3dPoint(); }
    public OnLine(On3dPoint a, On3dPoint b) { from = new On3dPoint(a); to = new On3dPoint(b); }
    public OnLine(OnLine l) : this(l.from, l.to) { }
    public On3dVector Direction() { return to - from; }
    public double Length() { return from.DistanceTo(to); }
    /// <summary>0 at from, 1 at to; other values run on along the unbounded line.</summary>
    public On3dPoint PointAt(double t) { return from + (to - from) * t; }
    /// <summary>The closest point of the unbounded line.</summary>
    public bool ClosestPointTo(On3dPoint p, ref double t)
    {
      On3dVector d = to - from;
      double dd = d * d;
      if (dd == 0.0) { t = 0.0; return false; }
      t = ((p - from) * d) / dd;
      return true;
    }
    /// <summary>The distance to the unbounded line.</summary>
    public double DistanceTo(On3dPoint p) { double t = 0; ClosestPointTo(p, ref t); return p.DistanceTo(PointAt(t)); }
  }

  public interface IOnCircle
  {
    OnPlane plane { get; }
    double radius { get; }
    On3dPoint Center();
    On3dVector Normal();
    On3dPoint ClosestPointTo(On3dPoint p);
  }

  /// <summary>A circle about its plane's origin; the angle t runs from the plane's x axis toward its y axis.</summary>
  public class OnCircle : IOnCircle
  {
    public OnPlane plane { get; set; }
    public double radius { get; set; }

    public OnCircle() { plane = new OnPlane(); radius = 1.0; }
    public OnCircle(IOnPlane p, double r) { plane = new OnPlane(p); radius = r; }
    public OnCircle(IOnPlane p, On3dPoint center, double r) { plane = new OnPlane(p); plane.origin = new On3dPoint(center); radius = r; }
    /// <summary>A circle parallel to world XY.</summary>
    public OnCircle(On3dPoint center, double r) : this(OnPlane.World_xy, center, r) { }
    public OnCircle(OnCircle c) { plane = new OnPlane(c.plane); radius = c.radius; }
    public OnCircle(On3dPoint A, On3dPoint B, On3dPoint C) { plane = new OnPlane(); radius = 0; Create(A, B, C); }

    public On3dPoint Center() { return new On3dPoint(plane.origin); }
    public On3dVector Normal() { return new On3dVector(plane.zaxis); }
    public bool IsValid() { return radius > 0.0 && plane.origin.IsValid(); }

    public On3dPoint PointAt(double t) { return plane.PointAt(radius * Math.Cos(t), radius * Math.Sin(t)); }
    public On3dVector DerivativeAt(double t) { return plane.xaxis * (-radius * Math.Sin(t)) + plane.yaxis * (radius * Math.Cos(t)); }
    public On3dVector SecondDerivativeAt(double t) { return plane.xaxis * (-radius * Math.Cos(t)) + plane.yaxis * (-radius * Math.Sin(t)); }
    public On3dVector TangentAt(double t) { On3dVector v = DerivativeAt(t); v.Unitize(); return v; }

    public On3dPoint ClosestPointTo(On3dPoint p)
    {
      double t = AngleOf(p);
      return PointAt(t);
    }

    /// <summary>The angle of a point's projection, in [0, 2 pi).</summary>
    public double AngleOf(On3dPoint p)
    {
      double u = 0, v = 0;
      plane.ClosestPointTo(p, ref u, ref v);
      double t = Math.Atan2(v, u);
      if (t < 0) t += 2.0 * Math.PI;
      return t;
    }

    /// <summary>The circle through three points, the plane's x axis toward A, turning from A to B.</summary>
    public bool Create(On3dPoint A, On3dPoint B, On3dPoint C)
    {
      On3dVector ab = B - A, ac = C - A;
      On3dVector n = OnUtil.ON_CrossProduct(ab, ac);
      double nn = n * n;
      if (nn <= 1e-24 * (ab * ab) * (ac * ac) || nn == 0.0) return false;
      // Circumcentre from the standard formula in the points' plane.
      On3dVector c = (OnUtil.ON_CrossProduct(n, ab) * (ac * ac) + OnUtil.ON_CrossProduct(ac, n) * (ab * ab)) / (2.0 * nn);
      On3dPoint center = A + c;
      On3dVector x = A - center;
      radius = x.Length();
      plane = new OnPlane(center, x, OnUtil.ON_CrossProduct(n, x));
      return true;
    }

    /// <summary>The circle through P with tangent T there that also passes through Q.</summary>
    public bool Create(On3dPoint P, On3dVector T, On3dPoint Q)
    {
      On3dVector d = Q - P;
      On3dVector n = OnUtil.ON_CrossProduct(T, d);
      if (!n.Unitize() || T.IsTiny() || d.IsTiny()) return false;
      On3dVector mDir = OnUtil.ON_CrossProduct(n, T); mDir.Unitize();
      double r = (d * d) / (2.0 * (d * mDir));
      On3dPoint center = P + mDir * r;
      On3dVector x = P - center;
      radius = r;
      plane = new OnPlane(center, x, OnUtil.ON_CrossProduct(n, x));
      return true;
    }

    public override string ToString() { return "circle c" + plane.origin + " r" + OnUtil.Num(radius) + " n" + plane.zaxis; }
  }

  /// <summary>An arc of a circle over an increasing angle interval.</summary>
  public class OnArc : OnCircle
  {
    public OnInterval m_angle = new OnInterval(0.0, 2.0 * Math.PI);

    public OnArc() { }
    public OnArc(OnArc a) : base(a) { m_angle = new OnInterval(a.m_angle); }
    public OnArc(OnCircle c, OnInterval angles) : base(c) { m_angle = new OnInterval(angles); }
    public OnArc(OnCircle c, double angle) : base(c) { m_angle = new OnInterval(0.0, angle); }
    /// <summary>The arc from A through B to C.</summary>
    public OnArc(On3dPoint A, On3dPoint B, On3dPoint C) { Create(A, B, C); }

    public new bool Create(On3dPoint A, On3dPoint B, On3dPoint C)
    {
      if (!base.Create(A, B, C)) return false;
      m_angle = new OnInterval(0.0, AngleOf(C));
      return true;
    }

    /// <summary>The arc that leaves P along T and ends at Q.</summary>
    public new bool Create(On3dPoint P, On3dVector T, On3dPoint Q)
    {
      if (!base.Create(P, T, Q)) return false;
      m_angle = new OnInterval(0.0, AngleOf(Q));
      return true;
    }

    public OnInterval Domain() { return new OnInterval(m_angle); }
    public double Length() { return Math.Abs(radius) * m_angle.Length(); }
    public On3dPoint StartPoint() { return PointAt(m_angle[0]); }
    public On3dPoint EndPoint() { return PointAt(m_angle[1]); }
    public bool IsCircle() { return Math.Abs(m_angle.Length() - 2.0 * Math.PI) <= 1e-12; }

    public bool Trim(OnInterval angles)
    {
      if (!(angles[0] < angles[1])) return false;
      m_angle = new OnInterval(angles);
      return true;
    }

    public bool Reverse()
    {
      plane = new OnPlane(plane.origin, plane.xaxis, -plane.yaxis);
      m_angle = new OnInterval(-m_angle[1], -m_angle[0]);
      return true;
    }

    public override string ToString()
    {
      return "arc c" + plane.origin + " r" + OnUtil.Num(radius) + " from " + StartPoint() + " to " + EndPoint() + " length " + OnUtil.Num(Length());
    }
  }

  public class OnEllipse
  {
    public OnPlane plane;
    public double[] radius = new double[2];
    public OnEllipse(IOnPlane p, double r0, double r1) { plane = new OnPlane(p); radius[0] = r0; radius[1] = r1; }

    /// <summary>The rational quadratic form: a unit circle scaled in the plane.</summary>
    public OnNurbsCurve NurbsCurve()
    {
      OnNurbsCurve c = new OnArcCurve(new OnCircle(OnPlane.World_xy, 1.0)).NurbsCurve();
      OnXform s = new OnXform(); s.Scale(radius[0], radius[1], 1.0);
      OnXform b = new OnXform(); b.ChangeBasis(plane, OnPlane.World_xy);
      c.Transform(OnXform.Mul(b, s));
      return c;
    }
  }

  public class OnSphere
  {
    public OnPlane plane;
    public double radius;
    public OnSphere(On3dPoint center, double r) { plane = new OnPlane(); plane.origin = new On3dPoint(center); radius = r; }
    public On3dPoint Center() { return new On3dPoint(plane.origin); }
    public On3dPoint ClosestPointTo(On3dPoint p)
    {
      On3dVector d = p - plane.origin;
      if (!d.Unitize()) d = new On3dVector(plane.xaxis);
      return plane.origin + d * radius;
    }
  }
}
