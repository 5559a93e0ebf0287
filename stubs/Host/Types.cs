// Stand-in for the node-editor host: its data types (the wrappers that carry geometry and numbers
// between objects) and the conversions between them and the geometry toolkit's types.
using System;
using System.Collections.Generic;
using RMA.OpenNURBS;

namespace Grasshopper.Kernel.Types
{
  public interface IGH_Goo
  {
    bool IsValid { get; }
    string TypeName { get; }
  }

  public class GH_Point : IGH_Goo
  {
    public On3dPoint Point;
    public GH_Point() { }
    public GH_Point(On3dPoint p) { Point = p == null ? null : new On3dPoint(p); }
    public GH_Point(double x, double y, double z) { Point = new On3dPoint(x, y, z); }
    public bool IsValid { get { return Point != null && Point.IsValid(); } }
    public bool LoadGeometry() { return IsValid; }
    public string TypeName { get { return "Point"; } }
    public override string ToString() { return Point == null ? "null" : Point.ToString(); }
  }

  public class GH_Vector : On3dVector, IGH_Goo
  {
    public GH_Vector(On3dVector v) : base(v) { }
    public bool IsValid { get { return !(double.IsNaN(x) || double.IsNaN(y) || double.IsNaN(z)); } }
    public string TypeName { get { return "Vector"; } }
  }

  public class GH_Number : IGH_Goo
  {
    public double Value;
    public GH_Number(double v) { Value = v; }
    public bool IsValid { get { return !double.IsNaN(Value) && !double.IsInfinity(Value); } }
    public string TypeName { get { return "Number"; } }
    public override string ToString() { return OnUtil.Num(Value); }
  }

  public class GH_Integer : IGH_Goo
  {
    public int Value;
    public GH_Integer(int v) { Value = v; }
    public bool IsValid { get { return true; } }
    public string TypeName { get { return "Integer"; } }
    public override string ToString() { return Value.ToString(System.Globalization.CultureInfo.InvariantCulture); }
  }

  public class GH_Boolean : IGH_Goo
  {
    public bool Value;
    public GH_Boolean(bool v) { Value = v; }
    public bool IsValid { get { return true; } }
    public string TypeName { get { return "Boolean"; } }
    public override string ToString() { return Value ? "true" : "false"; }
  }

  public class GH_Plane : OnPlane, IGH_Goo
  {
    public GH_Plane(IOnPlane p) : base(p) { }
    public bool IsValid { get { return origin.IsValid() && Math.Abs(zaxis.Length() - 1.0) < 1e-6; } }
    public string TypeName { get { return "Plane"; } }
  }

  public class GH_Interval : OnInterval, IGH_Goo
  {
    public GH_Interval(OnInterval i) : base(i) { }
    public GH_Interval DuplicateInterval() { return new GH_Interval(this); }
    public bool IsValid { get { return !double.IsNaN(this[0]) && !double.IsNaN(this[1]); } }
    public string TypeName { get { return "Interval"; } }
  }

  public class GH_Circle : OnCircle, IGH_Goo
  {
    public GH_Circle(OnCircle c) : base(c) { }
    public GH_Circle(IOnPlane p, double r) : base(p, r) { }
    public GH_Circle(On3dPoint a, On3dPoint b, On3dPoint c) : base(a, b, c) { }
    bool IGH_Goo.IsValid { get { return IsValid(); } }
    public string TypeName { get { return "Circle"; } }
  }

  public class GH_Arc : OnArc, IGH_Goo
  {
    public GH_Arc() { }
    public GH_Arc(OnArc a) : base(a) { }
    public GH_Arc(IOnPlane p, double r, OnInterval angles) : base(new OnCircle(p, r), angles) { }
    public bool Set(On3dPoint a, On3dPoint b, On3dPoint c) { return Create(a, b, c); }
    public bool LoadGeometry() { return IsValid(); }
    bool IGH_Goo.IsValid { get { return IsValid(); } }
    public string TypeName { get { return "Arc"; } }
  }

  public class GH_Line : OnLine, IGH_Goo
  {
    public GH_Line(OnLine l) : base(l) { }
    public bool IsValid { get { return from.IsValid() && to.IsValid() && from.DistanceTo(to) > 0.0; } }
    public string TypeName { get { return "Line"; } }
    public override string ToString() { return "line " + from + " to " + to + " length " + OnUtil.Num(Length()); }
  }

  public class GH_Curve : IGH_Goo
  {
    OnCurve m_curve;
    public GH_Curve() { }
    public GH_Curve(IOnCurve c) { m_curve = c == null ? null : c.DuplicateCurve(); }
    public OnCurve Curve { get { return m_curve; } }
    public bool IsValid { get { return m_curve != null && m_curve.IsValid(); } }
    public bool LoadGeometry() { return IsValid; }
    public IOnBoundingBox Boundingbox { get { return m_curve == null ? null : m_curve.BoundingBox(); } }
    public OnCurve DuplicateCurve() { return m_curve == null ? null : m_curve.DuplicateCurve(); }
    /// <summary>Takes the curve of any data that converts to one; false (content unchanged) otherwise.</summary>
    public bool CastFrom(object source)
    {
      GH_Curve c = GH_GooConvert.ToGoo(source, typeof(GH_Curve)) as GH_Curve;
      if (c == null) return false;
      m_curve = c.m_curve;
      return true;
    }
    public string TypeName { get { return "Curve"; } }
    public override string ToString() { return m_curve == null ? "null" : GH_GooConvert.Describe(m_curve); }
  }

  public class GH_Surface : IGH_Goo
  {
    public OnBrep BRep;
    public GH_Surface(OnBrep b) { BRep = b; }
    public OnBrepFace Face { get { return BRep.Face(0); } }
    public OnSurface Surface { get { return BRep.Surface(0); } }
    public bool IsValid { get { return BRep != null && BRep.IsValid(); } }
    public string TypeName { get { return "Surface"; } }
    public override string ToString() { return GH_GooConvert.Describe(BRep); }
  }

  public class GH_Brep : IGH_Goo
  {
    public OnBrep BRep;
    public GH_Brep(OnBrep b) { BRep = b; }
    public bool IsValid { get { return BRep != null && BRep.IsValid(); } }
    public string TypeName { get { return "Brep"; } }
    public override string ToString() { return GH_GooConvert.Describe(BRep); }
  }

  /// <summary>The host's conversions between data types, both ways.</summary>
  public static class GH_GooConvert
  {
    static readonly Dictionary<Type, Type> s_raw = new Dictionary<Type, Type>
    {
      { typeof(double), typeof(GH_Number) }, { typeof(int), typeof(GH_Integer) }, { typeof(bool), typeof(GH_Boolean) },
      { typeof(On3dPoint), typeof(GH_Point) }, { typeof(On3dVector), typeof(GH_Vector) }, { typeof(OnPlane), typeof(GH_Plane) },
      { typeof(OnInterval), typeof(GH_Interval) }, { typeof(OnCircle), typeof(GH_Circle) }, { typeof(OnArc), typeof(GH_Arc) },
      { typeof(OnLine), typeof(GH_Line) }, { typeof(OnCurve), typeof(GH_Curve) },
    };

    /// <summary>Wraps any value the plug-in hands over in the host's matching data type.</summary>
    public static IGH_Goo Wrap(object o)
    {
      if (o == null) return null;
      if (o is IGH_Goo) return (IGH_Goo)o;
      if (o is double) return new GH_Number((double)o);
      if (o is int) return new GH_Integer((int)o);
      if (o is bool) return new GH_Boolean((bool)o);
      if (o is On3dPoint) return new GH_Point((On3dPoint)o);
      if (o is On3dVector) return new GH_Vector((On3dVector)o);
      if (o is OnPlane) return new GH_Plane((OnPlane)o);
      if (o is OnInterval) return new GH_Interval((OnInterval)o);
      if (o is OnLine) return new GH_Line((OnLine)o);
      if (o is OnArc) return new GH_Arc((OnArc)o);
      if (o is OnCircle) return new GH_Circle((OnCircle)o);
      if (o is OnSphere) { OnSphere s = (OnSphere)o; return new GH_Circle(s.plane, s.radius); }
      if (o is OnEllipse) return new GH_Curve(((OnEllipse)o).NurbsCurve());
      if (o is OnPolyline) return new GH_Curve(new OnPolylineCurve((OnPolyline)o));
      if (o is IOnCurve) return new GH_Curve((IOnCurve)o);
      if (o is OnSurface) return new GH_Surface(new OnBrep((OnSurface)o));
      if (o is OnBrep) return new GH_Brep((OnBrep)o);
      return null;
    }

    /// <summary>Converts data into the goo type given, or null when it does not convert.</summary>
    public static IGH_Goo ToGoo(object o, Type goo)
    {
      IGH_Goo g = Wrap(o);
      if (g == null) return null;
      if (goo.IsInstanceOfType(g)) return g;
      if (goo == typeof(GH_Curve))
      {
        if (g is GH_Line) return new GH_Curve(new OnLineCurve((OnLine)g));
        if (g is GH_Arc) return new GH_Curve(new OnArcCurve((OnArc)g));
        if (g is GH_Circle) return new GH_Curve(new OnArcCurve((OnCircle)g));
      }
      if (goo == typeof(GH_Arc))
      {
        if (g is GH_Circle) return new GH_Arc(new OnArc((OnCircle)g, new OnInterval(0, 2 * Math.PI)));
        OnArcCurve ac = g is GH_Curve ? ((GH_Curve)g).Curve as OnArcCurve : null;
        if (ac != null) return new GH_Arc(ac.m_arc);
      }
      if (goo == typeof(GH_Circle))
      {
        OnArc a = g is GH_Curve && ((GH_Curve)g).Curve is OnArcCurve ? ((OnArcCurve)((GH_Curve)g).Curve).m_arc : g as OnArc;
        if (a != null && a.IsCircle()) return new GH_Circle(a);
      }
      if (goo == typeof(GH_Line))
      {
        OnLineCurve lc = g is GH_Curve ? ((GH_Curve)g).Curve as OnLineCurve : null;
        if (lc != null) return new GH_Line(lc.m_line);
      }
      if (goo == typeof(GH_Number))
      {
        if (g is GH_Integer) return new GH_Number(((GH_Integer)g).Value);
      }
      if (goo == typeof(GH_Integer))
      {
        if (g is GH_Number && ((GH_Number)g).IsValid) return new GH_Integer((int)Math.Round(((GH_Number)g).Value));
      }
      if (goo == typeof(GH_Boolean))
      {
        if (g is GH_Integer) return new GH_Boolean(((GH_Integer)g).Value != 0);
        if (g is GH_Number) return new GH_Boolean(((GH_Number)g).Value != 0.0);
      }
      if (goo == typeof(GH_Vector) && g is GH_Point) { On3dPoint p = ((GH_Point)g).Point; return new GH_Vector(new On3dVector(p.x, p.y, p.z)); }
      if (goo == typeof(GH_Point) && g is GH_Vector) { GH_Vector v = (GH_Vector)g; return new GH_Point(v.x, v.y, v.z); }
      if (goo == typeof(GH_Surface) && g is GH_Brep && ((GH_Brep)g).BRep.Faces().Length == 1) return new GH_Surface(((GH_Brep)g).BRep);
      if (goo == typeof(GH_Brep) && g is GH_Surface) return new GH_Brep(((GH_Surface)g).BRep);
      return null;
    }

    /// <summary>Converts data into T: a goo type, or a geometry, number, integer or boolean.</summary>
    public static bool To<T>(object o, out T value)
    {
      value = default(T);
      Type t = typeof(T);
      if (o is T && !(o is IGH_Goo && s_raw.ContainsKey(t))) { value = (T)o; return true; }
      Type gooType;
      bool raw = s_raw.TryGetValue(t, out gooType);
      if (!raw) gooType = t;
      if (!typeof(IGH_Goo).IsAssignableFrom(gooType)) return false;
      IGH_Goo g = ToGoo(o, gooType);
      if (g == null) return false;
      if (!raw) { value = (T)g; return true; }
      object r;
      if (g is GH_Number) r = ((GH_Number)g).Value;
      else if (g is GH_Integer) r = ((GH_Integer)g).Value;
      else if (g is GH_Boolean) r = ((GH_Boolean)g).Value;
      else if (g is GH_Point) r = new On3dPoint(((GH_Point)g).Point);
      else if (g is GH_Vector) r = new On3dVector((GH_Vector)g);
      else if (g is GH_Plane) r = new OnPlane((GH_Plane)g);
      else if (g is GH_Interval) r = new OnInterval((GH_Interval)g);
      else if (g is GH_Arc) r = new OnArc((GH_Arc)g);
      else if (g is GH_Circle) r = new OnCircle((GH_Circle)g);
      else if (g is GH_Line) r = new OnLine((GH_Line)g);
      else if (g is GH_Curve) r = ((GH_Curve)g).DuplicateCurve();
      else return false;
      value = (T)r;
      return true;
    }

    /// <summary>A short readable form of a curve: kind, ends, length, domain (centre and radius for arcs).</summary>
    public static string Describe(OnCurve c)
    {
      double l = 0; c.GetLength(ref l);
      string kind = c.GetType().Name.Substring(2).Replace("Curve", "").ToLowerInvariant();
      if (kind == "") kind = "curve";
      string s = kind + " " + c.PointAtStart() + " to " + c.PointAtEnd();
      OnArcCurve a = c as OnArcCurve;
      if (a != null) s = (a.IsCircle() ? "circle" : "arc") + " c" + a.m_arc.plane.origin + " r" + OnUtil.Num(a.m_arc.radius) + (a.IsCircle() ? " at " + c.PointAtStart() : " from " + c.PointAtStart() + " to " + c.PointAtEnd());
      s += " length " + OnUtil.Num(l) + " domain " + c.Domain();
      if (c.IsClosed()) s += " closed";
      return s;
    }

    public static string Describe(OnBrep b)
    {
      OnBoundingBox box = b.BoundingBox();
      return (b.IsSolid() ? "closed brep" : "open brep") + " of " + b.Faces().Length + " faces, box " + box.Min() + " to " + box.Max();
    }
  }
}
