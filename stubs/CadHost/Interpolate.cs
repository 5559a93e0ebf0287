// Stand-in for the CAD host: interpolation of curves through points, in space and on surfaces.
using System;
using System.Collections.Generic;
using System.Linq;
using RMA.OpenNURBS;

namespace RMA.Rhino
{
  public static partial class RhUtil
  {
    /// <summary>
    /// A curve through the points with chord-length parameters (the domain runs over the chord
    /// lengths). knot_style 1 gives an open clamped curve with averaged knots; 3 gives a closed
    /// periodic curve (the last point repeating the first closes it). Only null end tangents.
    /// </summary>
    public static OnNurbsCurve RhinoInterpCurve(int degree, ArrayOn3dPoint points, On3dVector start_tangent, On3dVector end_tangent, int knot_style)
    {
      if (points == null || degree < 1) return null;
      bool periodic = knot_style == 3;
      List<On3dPoint> q = new List<On3dPoint>();
      foreach (On3dPoint p in points) if (q.Count == 0 || p.DistanceTo(q[q.Count - 1]) > 1e-12) q.Add(p);
      if (periodic && q.Count > 2 && q[0].DistanceTo(q[q.Count - 1]) <= 1e-12) q.RemoveAt(q.Count - 1);
      int n = q.Count, deg = Math.Min(degree, n - 1);
      if (n < 2) return null;
      if (periodic && deg < 2) { q.Add(q[0]); periodic = false; n++; }
      // Chord-length parameters t[0..n] (t[n] closes the loop when periodic).
      double[] t = new double[n + 1];
      for (int i = 1; i <= n; i++) t[i] = t[i - 1] + q[i % n].DistanceTo(q[i - 1]);
      int cvs = periodic ? n + deg : n;
      double[] U = new double[cvs + deg + 1];
      if (periodic)
      {
        // Span breaks at the parameters (odd degree) or halfway between them (even degree),
        // repeating with the period of the whole chord length.
        double L = t[n];
        Func<int, double> tk = k => t[((k % n) + n) % n] + L * Math.Floor((double)k / n);
        for (int i = 0; i < U.Length; i++)
        {
          int k = i - deg;
          U[i] = deg % 2 == 1 ? tk(k) : 0.5 * (tk(k - 1) + tk(k));
        }
        // The domain starts at 0 either way.
        double s = U[deg];
        U = U.Select(x => x - s).ToArray(); t = t.Select(x => x - s).ToArray();
      }
      else
      {
        for (int i = 0; i <= deg; i++) { U[i] = t[0]; U[U.Length - 1 - i] = t[n - 1]; }
        for (int j = 1; j < n - deg; j++) U[j + deg] = Enumerable.Range(j, deg).Sum(i => t[i]) / deg;
      }
      // Collocation: row k holds the basis functions at t[k]; periodic columns wrap around.
      double[,] A = new double[n, n];
      for (int k = 0; k < n; k++)
      {
        int span = deg;
        while (span < cvs - 1 && U[span + 1] <= t[k]) span++;
        double[] N = OnNurbsCurve.BasisDerivatives(U, deg, span, t[k], 0)[0];
        for (int j = 0; j <= deg; j++) A[k, (span - deg + j) % n] += N[j];
      }
      double[][] P = Solve(A, q.Select(p => new[] { p.x, p.y, p.z }).ToArray());
      if (P == null) return null;
      OnNurbsCurve c = new OnNurbsCurve(3, false, deg + 1, cvs);
      for (int i = 0; i < cvs; i++) c.SetCV(i, new On3dPoint(P[i % n][0], P[i % n][1], P[i % n][2]));
      for (int i = 0; i < c.KnotCount(); i++) c.SetKnot(i, U[i + 1]);
      return c;
    }

    /// <summary>Solves A x = b by Gaussian elimination with partial pivoting; null when singular.</summary>
    static double[][] Solve(double[,] A, double[][] b)
    {
      int n = b.Length;
      for (int c = 0; c < n; c++)
      {
        int piv = c;
        for (int r = c + 1; r < n; r++) if (Math.Abs(A[r, c]) > Math.Abs(A[piv, c])) piv = r;
        if (Math.Abs(A[piv, c]) < 1e-14) return null;
        for (int k = 0; k < n; k++) { double x = A[c, k]; A[c, k] = A[piv, k]; A[piv, k] = x; }
        double[] y = b[c]; b[c] = b[piv]; b[piv] = y;
        for (int r = c + 1; r < n; r++)
        {
          double f = A[r, c] / A[c, c];
          if (f == 0.0) continue;
          for (int k = c; k < n; k++) A[r, k] -= f * A[c, k];
          b[r] = b[r].Select((v, i) => v - f * b[c][i]).ToArray();
        }
      }
      double[][] x2 = new double[n][];
      for (int r = n - 1; r >= 0; r--)
      {
        x2[r] = (double[])b[r].Clone();
        for (int k = r + 1; k < n; k++) for (int i = 0; i < 3; i++) x2[r][i] -= A[r, k] * x2[k][i];
        for (int i = 0; i < 3; i++) x2[r][i] /= A[r, r];
      }
      return x2;
    }

    /// <summary>
    /// A cubic curve through the surface points at the (u, v) given; closed (periodic) when closed
    /// is 1. The plane surface maps (u, v) affinely, so the curve through the images lies on it.
    /// </summary>
    public static OnCurve RhinoInterpolatePointsOnSurface(OnSurface surface, ArrayOn2dPoint points, int closed, double tolerance, int knot_style)
    {
      if (surface == null || points == null) return null;
      ArrayOn3dPoint pts = new ArrayOn3dPoint(points.Select(uv => surface.PointAt(uv.x, uv.y)));
      if (closed == 1) pts.Append(pts.First());
      return RhinoInterpCurve(3, pts, null, null, closed == 1 ? 3 : 1);
    }
  }
}
