// Stand-in for the geometry toolkit: plane surfaces and BReps made of plane faces (a single face,
// or a closed box of six). A small working replacement written from the plug-in's calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace RMA.OpenNURBS
{
  public abstract class OnSurface : OnObject
  {
    public abstract OnInterval Domain(int dir);
    public abstract On3dPoint PointAt(double u, double v);
    /// <summary>dir 0: the curve along u at v = c; dir 1: the curve along v at u = c.</summary>
    public abstract OnCurve IsoCurve(int dir, double c);
  }

  /// <summary>A rectangle on a plane: the plane's x runs over m_extents[0], y over m_extents[1], mapped onto the domains.</summary>
  public class OnPlaneSurface : OnSurface
  {
    public OnPlane m_plane;
    public OnInterval[] m_extents = new OnInterval[2];
    public OnInterval[] m_domain = new OnInterval[2];

    public OnPlaneSurface(IOnPlane plane, OnInterval x, OnInterval y)
    {
      m_plane = new OnPlane(plane);
      m_extents[0] = new OnInterval(x); m_extents[1] = new OnInterval(y);
      m_domain[0] = new OnInterval(x); m_domain[1] = new OnInterval(y);
    }

    public override OnInterval Domain(int dir) { return new OnInterval(m_domain[dir]); }
    public override On3dPoint PointAt(double u, double v)
    {
      return m_plane.PointAt(m_extents[0].ParameterAt(m_domain[0].NormalizedParameterAt(u)), m_extents[1].ParameterAt(m_domain[1].NormalizedParameterAt(v)));
    }
    /// <summary>The (u, v) of the point's projection onto the plane.</summary>
    public void ClosestPointTo(On3dPoint p, out double u, out double v)
    {
      double x = 0, y = 0;
      m_plane.ClosestPointTo(p, ref x, ref y);
      u = m_domain[0].ParameterAt(m_extents[0].NormalizedParameterAt(x));
      v = m_domain[1].ParameterAt(m_extents[1].NormalizedParameterAt(y));
    }
    public override OnCurve IsoCurve(int dir, double c)
    {
      OnInterval d = m_domain[dir];
      OnLineCurve l = dir == 0 ? new OnLineCurve(PointAt(d[0], c), PointAt(d[1], c)) : new OnLineCurve(PointAt(c, d[0]), PointAt(c, d[1]));
      l.SetDomain(d[0], d[1]);
      return l;
    }
  }

  public class OnBrepFace
  {
    public OnSurface m_srf;
    public OnBrepFace(OnSurface s) { m_srf = s; }
    public OnCurve IsoCurve(int dir, double c) { return m_srf.IsoCurve(dir, c); }
  }

  public interface IOnBrep
  {
    bool IsSolid();
    bool IsValid();
    OnBrepFace[] Faces();
  }

  public class OnBrep : OnObject, IOnBrep
  {
    List<OnBrepFace> m_faces = new List<OnBrepFace>();
    bool m_solid;

    /// <summary>An open BRep of one face.</summary>
    public OnBrep(OnSurface face) { m_faces.Add(new OnBrepFace(face)); }

    /// <summary>A closed box from two opposite corners; its faces' normals point outward.</summary>
    public static OnBrep Box(On3dPoint a, On3dPoint b)
    {
      OnBoundingBox bb = new OnBoundingBox(new[] { a, b });
      On3dPoint lo = bb.Min(), hi = bb.Max();
      OnBrep brep = new OnBrep(new OnPlaneSurface(new OnPlane(new On3dPoint(lo.x, lo.y, lo.z), new On3dVector(0, 1, 0), new On3dVector(1, 0, 0)), new OnInterval(0, hi.y - lo.y), new OnInterval(0, hi.x - lo.x)));
      brep.m_faces.Add(new OnBrepFace(new OnPlaneSurface(new OnPlane(new On3dPoint(lo.x, lo.y, hi.z), new On3dVector(1, 0, 0), new On3dVector(0, 1, 0)), new OnInterval(0, hi.x - lo.x), new OnInterval(0, hi.y - lo.y))));
      brep.m_faces.Add(new OnBrepFace(new OnPlaneSurface(new OnPlane(new On3dPoint(lo.x, lo.y, lo.z), new On3dVector(1, 0, 0), new On3dVector(0, 0, 1)), new OnInterval(0, hi.x - lo.x), new OnInterval(0, hi.z - lo.z))));
      brep.m_faces.Add(new OnBrepFace(new OnPlaneSurface(new OnPlane(new On3dPoint(lo.x, hi.y, lo.z), new On3dVector(0, 0, 1), new On3dVector(1, 0, 0)), new OnInterval(0, hi.z - lo.z), new OnInterval(0, hi.x - lo.x))));
      brep.m_faces.Add(new OnBrepFace(new OnPlaneSurface(new OnPlane(new On3dPoint(lo.x, lo.y, lo.z), new On3dVector(0, 0, 1), new On3dVector(0, 1, 0)), new OnInterval(0, hi.z - lo.z), new OnInterval(0, hi.y - lo.y))));
      brep.m_faces.Add(new OnBrepFace(new OnPlaneSurface(new OnPlane(new On3dPoint(hi.x, lo.y, lo.z), new On3dVector(0, 1, 0), new On3dVector(0, 0, 1)), new OnInterval(0, hi.y - lo.y), new OnInterval(0, hi.z - lo.z))));
      brep.m_solid = true;
      return brep;
    }

    public bool IsSolid() { return m_solid; }
    public bool IsValid() { return m_faces.Count > 0; }
    public OnBrepFace[] Faces() { return m_faces.ToArray(); }
    public OnBrepFace Face(int i) { return m_faces[i]; }
    public OnSurface Surface(int i) { return m_faces[i].m_srf; }
    public OnBoundingBox BoundingBox()
    {
      OnBoundingBox b = new OnBoundingBox();
      foreach (OnBrepFace f in m_faces)
      {
        OnSurface s = f.m_srf;
        OnInterval du = s.Domain(0), dv = s.Domain(1);
        foreach (On3dPoint p in new[] { s.PointAt(du[0], dv[0]), s.PointAt(du[1], dv[0]), s.PointAt(du[0], dv[1]), s.PointAt(du[1], dv[1]) }) b.Set(p, true);
      }
      return b;
    }
  }
}
