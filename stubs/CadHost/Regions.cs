// Stand-in for the CAD host: point containment in BReps, curve/BRep
// intersection and projection of curves onto BReps.
using System;
using System.Collections.Generic;
using System.Linq;
using RMA.OpenNURBS;

namespace RMA.Rhino
{
  public static partial class RhUtil
  {
    /// <summary>Points where the curve crosses the faces (one where faces meet) and the parts lying in a face.</summary>
    public static bool RhinoCurveBrepIntersect(IOnCurve curve, IOnBrep brep, double tolerance, out OnCurve[] overlap_curves, out On3dPointArray intersection_points)
    {
      OnCurve c = (OnCurve)curve;
      List<OnX_EVENT> points = new List<OnX_EVENT>();
      List<OnCurve> overlaps = new List<OnCurve>();
      foreach (OnBrepFace f in brep.Faces())
      {
        ArrayOnX_EVENT ev = new ArrayOnX_EVENT();
        for (int i = 0, n = c.IntersectSurface(f.m_srf, ref ev, tolerance); i < n; i++)
        {
          OnX_EVENT e = ev[i];
          if (!e.m_overlap) { if (!points.Any(x => x.m_A[0].DistanceTo(e.m_A[0]) <= tolerance)) points.Add(e); continue; }
          OnCurve piece = c.DuplicateCurve();
          if (e.m_a[0] < e.m_a[1] && piece.Trim(new OnInterval(e.m_a[0], e.m_a[1]))) overlaps.Add(piece);
        }
      }
      overlap_curves = overlaps.ToArray();
      intersection_points = new On3dPointArray(points.OrderBy(e => e.m_a[0]).Select(e => e.m_A[0]));
      return true;
    }

    /// <summary>Counts the faces that a ray from the point crosses; a point on a face is inside unless strictly_inside.</summary>
    public static bool RhinoIsPointInBrep(IOnBrep brep, On3dPoint point, double tolerance, bool strictly_inside)
    {
      if (brep == null || !brep.IsSolid()) return false;
      // A skew direction, so the ray misses the edges of faces in general.
      On3dVector dir = new On3dVector(0.5477, 0.3162, 0.7746);
      int hits = 0;
      foreach (OnBrepFace f in brep.Faces())
      {
        OnPlaneSurface s = f.m_srf as OnPlaneSurface;
        if (s == null) continue;
        double sd = s.m_plane.SignedDistanceTo(point), dn = dir * s.m_plane.zaxis;
        if (Math.Abs(sd) <= tolerance && CurveIntersect.Margin(s, point) >= -tolerance) return !strictly_inside;
        if (dn != 0.0 && -sd / dn > 0.0 && CurveIntersect.Margin(s, point + dir * (-sd / dn)) >= 0.0) hits++;
      }
      return hits % 2 == 1;
    }

    /// <summary>
    /// Projects each curve along the direction onto every face that is not parallel to it and keeps
    /// the parts that land inside the face.
    /// </summary>
    public static bool RhinoProjectCurvesToBreps(IOnBrep[] breps, IOnCurve[] curves, On3dVector direction, out OnCurve[] output, out Arrayint curve_indices, out Arrayint brep_indices, double tolerance)
    {
      List<OnCurve> wires = new List<OnCurve>();
      curve_indices = new Arrayint(); brep_indices = new Arrayint();
      On3dVector dir = new On3dVector(direction);
      output = null;
      if (!dir.Unitize()) return false;
      for (int b = 0; b < breps.Length; b++)
        for (int i = 0; i < curves.Length; i++)
          foreach (OnBrepFace f in breps[b].Faces())
          {
            OnPlaneSurface s = f.m_srf as OnPlaneSurface;
            if (s == null || Math.Abs(dir * s.m_plane.zaxis) < Math.Sin(OnUtil.On_DEFAULT_ANGLE_TOLERANCE)) continue;
            OnCurve c = (OnCurve)curves[i], w = c.DuplicateCurve();
            OnXform xf = Projection(s.m_plane, dir);
            if (!w.Transform(xf))
            {
              // Arcs keep their kind only when they lie parallel to the face: then the projection is a move.
              double s0 = s.m_plane.SignedDistanceTo(c.PointAtStart()), dn = dir * s.m_plane.zaxis;
              if (c.SamplesOver(c.Domain().Min(), c.Domain().Max()).All(t => Math.Abs(s.m_plane.SignedDistanceTo(c.PointAt(t)) - s0) <= tolerance))
              { xf.Identity(); xf.m[0, 3] = -dir.x * s0 / dn; xf.m[1, 3] = -dir.y * s0 / dn; xf.m[2, 3] = -dir.z * s0 / dn; }
              else w = c.NurbsCurve();
              w.Transform(xf);
            }
            foreach (OnCurve piece in ClipToFace(w, s, tolerance)) { wires.Add(piece); curve_indices.Add(i); brep_indices.Add(b); }
          }
      output = wires.ToArray();
      return true;
    }

    /// <summary>p' = p - dir (n.(p - o)) / (dir.n): the parallel projection along dir onto the plane.</summary>
    static OnXform Projection(OnPlane pl, On3dVector dir)
    {
      OnXform xf = new OnXform();
      On3dVector n = pl.zaxis, o = pl.origin - new On3dPoint(0, 0, 0);
      double[] dv = { dir.x, dir.y, dir.z }, nv = { n.x, n.y, n.z };
      for (int r = 0; r < 3; r++)
      {
        for (int k = 0; k < 3; k++) xf.m[r, k] -= dv[r] * nv[k] / (dir * n);
        xf.m[r, 3] = dv[r] * (n * o) / (dir * n);
      }
      return xf;
    }

    /// <summary>The pieces of a curve lying in the plane of the face whose parts fall inside its rectangle.</summary>
    internal static List<OnCurve> ClipToFace(OnCurve c, OnPlaneSurface s, double tolerance, bool seam = true)
    {
      Func<double, double> g = t => CurveIntersect.Margin(s, c.PointAt(t));
      // Cuts where the curve crosses a side's line: the least of the four can dip between samples.
      List<double> cuts = Enumerable.Range(0, 4).SelectMany(k => CurveIntersect.Roots(c, t => CurveIntersect.Side(s, c.PointAt(t), k), false, tolerance)).OrderBy(t => t).ToList();
      // A closed curve starts at its first cut, so no piece is split at the seam.
      OnCurve moved = c.DuplicateCurve();
      if (seam && c.IsClosed() && cuts.Count > 0 && moved.ChangeClosedCurveSeam(cuts[0])) return ClipToFace(moved, s, tolerance, false);
      OnInterval d = c.Domain();
      cuts.Insert(0, d.Min()); cuts.Add(d.Max());
      List<OnCurve> pieces = new List<OnCurve>();
      for (int i = 0; i + 1 < cuts.Count; i++)
      {
        if (cuts[i + 1] - cuts[i] <= 1e-9 * d.Length() || g(0.5 * (cuts[i] + cuts[i + 1])) < -tolerance) continue;
        OnCurve p = c.DuplicateCurve();
        if (cuts[i] > d.Min() || cuts[i + 1] < d.Max()) p.Trim(new OnInterval(cuts[i], cuts[i + 1]));
        pieces.Add(p);
      }
      return pieces;
    }
  }
}
