// Stand-in for the geometry toolkit: the least-squares plane through points.
using System;
using System.Collections.Generic;
using System.Linq;

namespace RMA.OpenNURBS
{
  public static class PlaneFit
  {
    /// <summary>
    /// Fits a plane through the centroid whose normal is the direction of least spread. Where that
    /// direction is not unique (collinear points), the normal closest to world Z is taken; a single
    /// point gives a plane parallel to world XY. False for no points.
    /// </summary>
    public static bool Fit(IList<On3dPoint> pts, out OnPlane plane)
    {
      plane = null;
      if (pts == null || pts.Count == 0) return false;
      int n = pts.Count;
      On3dPoint c = new On3dPoint(pts.Average(p => p.x), pts.Average(p => p.y), pts.Average(p => p.z));
      double[,] m = new double[3, 3];
      foreach (On3dPoint p in pts)
      {
        double[] d = { p.x - c.x, p.y - c.y, p.z - c.z };
        for (int i = 0; i < 3; i++) for (int j = 0; j < 3; j++) m[i, j] += d[i] * d[j];
      }
      double[] ev; double[,] vec;
      Jacobi(m, out ev, out vec);
      int[] order = Enumerable.Range(0, 3).OrderBy(i => ev[i]).ToArray();
      double scale = Math.Max(ev[order[2]], 1e-300);
      On3dVector normal = Column(vec, order[0]);
      if (ev[order[1]] <= 1e-12 * scale)
      {
        // The smallest spread is shared by two directions: choose the normal nearest world Z
        // among the directions perpendicular to the main one.
        On3dVector main = Column(vec, order[2]);
        On3dVector z = new On3dVector(0, 0, 1);
        normal = z - main * (z * main);
        if (normal.Length() < 1e-9) { On3dVector y = new On3dVector(0, 1, 0); normal = y - main * (y * main); }
      }
      normal.Unitize();
      if (normal.z < 0 || (normal.z == 0 && (normal.y < 0 || (normal.y == 0 && normal.x < 0)))) normal = -normal;
      plane = new OnPlane(c, normal);
      return true;
    }

    static On3dVector Column(double[,] v, int j) { return new On3dVector(v[0, j], v[1, j], v[2, j]); }

    static void Jacobi(double[,] a0, out double[] ev, out double[,] v)
    {
      double[,] a = (double[,])a0.Clone();
      v = new double[3, 3];
      for (int i = 0; i < 3; i++) v[i, i] = 1.0;
      for (int sweep = 0; sweep < 64; sweep++)
      {
        double off = Math.Abs(a[0, 1]) + Math.Abs(a[0, 2]) + Math.Abs(a[1, 2]);
        if (off < 1e-300) break;
        for (int p = 0; p < 2; p++)
          for (int q = p + 1; q < 3; q++)
          {
            if (Math.Abs(a[p, q]) < 1e-300) continue;
            double theta = (a[q, q] - a[p, p]) / (2.0 * a[p, q]);
            double t = Math.Sign(theta == 0 ? 1 : theta) / (Math.Abs(theta) + Math.Sqrt(theta * theta + 1.0));
            double cs = 1.0 / Math.Sqrt(t * t + 1.0), sn = t * cs;
            for (int k = 0; k < 3; k++)
            {
              double akp = a[k, p], akq = a[k, q];
              a[k, p] = cs * akp - sn * akq; a[k, q] = sn * akp + cs * akq;
            }
            for (int k = 0; k < 3; k++)
            {
              double apk = a[p, k], aqk = a[q, k];
              a[p, k] = cs * apk - sn * aqk; a[q, k] = sn * apk + cs * aqk;
            }
            for (int k = 0; k < 3; k++)
            {
              double vkp = v[k, p], vkq = v[k, q];
              v[k, p] = cs * vkp - sn * vkq; v[k, q] = sn * vkp + cs * vkq;
            }
          }
      }
      ev = new[] { a[0, 0], a[1, 1], a[2, 2] };
    }
  }
}
