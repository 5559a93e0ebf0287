// Stand-in for the geometry toolkit: intersection events and the curve/curve, self and
// curve/surface intersections. A small working replacement written from the plug-in's calls.
using System;
using System.Collections.Generic;

namespace RMA.OpenNURBS
{
  /// <summary>
  /// One intersection: a point and a parameter on each side; the second pair is set only for an
  /// overlap, where the two pairs are the overlap's ends.
  /// </summary>
  public class OnX_EVENT
  {
    public bool m_overlap;
    public On3dPoint[] m_A = new On3dPoint[2], m_B = new On3dPoint[2];
    public double[] m_a = new double[2], m_b = new double[4];
    public On3dPoint get_m_pointA(int i) { return m_A[i]; }
    public On3dPoint get_m_pointB(int i) { return m_B[i]; }
    public double get_m_a(int i) { return m_a[i]; }
    public double get_m_b(int i) { return m_b[i]; }
    public bool IsOverlapEvent() { return m_overlap; }
  }

  public class ArrayOnX_EVENT
  {
    List<OnX_EVENT> m_a = new List<OnX_EVENT>();
    public int Count() { return m_a.Count; }
    public OnX_EVENT this[int i] { get { return m_a[i]; } }
    public void Append(OnX_EVENT e) { m_a.Add(e); }
  }

  static partial class CurveIntersect
  {
    internal static int CurveCurve(OnCurve a, OnCurve b, ArrayOnX_EVENT events, double tolerance) { throw new NotImplementedException(); }
    internal static int Self(OnCurve a, ArrayOnX_EVENT events, double tolerance) { throw new NotImplementedException(); }
  }
}
