/*
 * Connects two points, each with a tangent, by a pair of arcs that meet tangentially at a joint.
 * Solve first handles special cases: tangents pointing the same way, and a single arc that already
 * fits both ends. Otherwise it solves a quadratic for the tangent handle length and builds both
 * arcs through the joint. JoinArcs merges each pair into one poly-curve. A single curve from
 * Component_PolyArc is the last resort.
 */
using System;
using System.Linq;
using RMA.OpenNURBS;

namespace CurveComponents
{
    /// <summary>
    /// Provides a method for connecting two points with given tangents by a pair of arcs.
    /// </summary>
    public sealed class BiArc
    {
        private BiArc() { }

        /// <summary>
        /// Clamps factor to [0,1] and returns 10^(6*factor-3), so 0 gives 0.001, 0.5 gives 1 and 1
        /// gives 1000. The result is the ratio of the first handle length to the second.
        /// </summary>
        static double ToRatio(double factor)
        {
            factor = Math.Max(factor, 0);
            factor = Math.Min(factor, 1);
            factor = -3.0 + (factor * 6.0);

            return Math.Pow(10.0, factor);
        }

        private static OnPolyCurve JoinArcs(OnArc A , OnArc B)
        {
            // B runs from pB to the joint, so it is reversed to run from the joint to pB. Because
            // the caller's arc is changed, segment_B is returned reversed.
            B.Reverse();

            OnPolyCurve Polycurve = new OnPolyCurve(2);
            OnArcCurve ArcA = new OnArcCurve(A);
            OnArcCurve ArcB = new OnArcCurve(B);

            Polycurve.AppendAndMatch(ArcA);
            Polycurve.AppendAndMatch(ArcB);

            return Polycurve;
        }

        public static bool Solve(On3dPoint pA, On3dVector tA, On3dPoint pB, On3dVector tB, out OnArc segment_A, out OnArc segment_B, out OnCurve solution)
        {
            return Solve(pA, tA, pB, tB, 0.5, out segment_A, out segment_B, out solution);
        }

        public static bool Solve(On3dPoint pA, On3dVector tA, On3dPoint pB, On3dVector tB, double factor, out OnArc segment_A, out OnArc segment_B , out OnCurve solution)
        {
            segment_A = null;
            segment_B = null;
            solution = null;

            double R = ToRatio(factor);

            if (pA == null || tA == null || pB == null || tB == null)
            {
                return false;
            }

            if (tA.IsTiny() || tB.IsTiny())
            {
                return false;
            }

            // Working on copies keeps Unitize from changing the caller's vectors.
            tA = new On3dVector(tA);
            tB = new On3dVector(tB);

            tA.Unitize();
            tB.Unitize();

            On3dVector AB = pA - pB;

            if (AB.IsTiny())
            {
                return false;
            }

            if (tA.IsParallelTo(tB, 1e-12) == 1)
            {
                // The tangents point the same way. If pB lies straight ahead of pA along tA, a
                // line suffices. Otherwise two arcs meet at the midpoint in an S shape.
                if (tA.IsParallelTo(AB, 1e-12) == -1)
                {
                    solution = new OnLineCurve(pA, pB);
                    return true;
                }
                else
                {
                    segment_A = Component_PolyArc.ARC_SED(pA, pA - (AB * 0.5), tA);
                    segment_B = Component_PolyArc.ARC_SED(pB, pB + (AB * 0.5), -tB);
                    solution = JoinArcs(segment_A, segment_B);
                    return true;
                }
            }
            
            OnArc shared_normal_arc = Component_PolyArc.ARC_SED(pA, pB, tA);

            if (null != shared_normal_arc)
            {
                // If an arc leaving pA along tA already arrives at pB along tB, it is split at
                // normalized parameter factor, so 0.5 halves it. Here factor is used directly, not
                // R.
                if(shared_normal_arc.TangentAt (shared_normal_arc.Domain().Max()).IsParallelTo(tB, 1e-12) == 1)
                {
                    segment_A = new OnArc(shared_normal_arc);
                    segment_B = new OnArc(shared_normal_arc);
                    segment_A.Trim (shared_normal_arc.Domain().ParameterAt(new OnInterval(0.0, factor)));
                    segment_B.Trim (shared_normal_arc.Domain().ParameterAt(new OnInterval(factor, 1.0)));
                    solution = new OnArcCurve(shared_normal_arc);
                    return true;
                }
            }

            // The handle points pA+tA*d*R and pB-tB*d must be d*R+d apart. Expanding that
            // condition gives A*d^2+B*d+C=0, where A is zero only when the unit tangents are
            // equal.
            double A = R * 2.0 * ((tA * tB) - 1.0);

            if (Math.Abs(A) < OnUtil.On_ZERO_TOLERANCE)
            {
                return false;
            }

            double B = AB * 2.0 * (tA * R + tB);
            double C = AB * AB;

            double BSQ4AC = (B * B) - 4.0 * A * C;

            if (BSQ4AC < 0.0)
            {
                return false;
            }

            int signs = 0;
            if (BSQ4AC > 0.0)
            {
                BSQ4AC = Math.Sqrt(BSQ4AC);
                signs = 2;
            }
            double oneover2A = 1.0 / (2.0 * A);

            // With a zero discriminant only j=-1 runs. Otherwise both roots are tried, and the
            // first positive one that gives a usable joint is taken.
            for (int j = -1; j < signs; j += 2)
            {
                double d = (-B + (j * BSQ4AC)) * oneover2A;
                if (d > 0.0)
                {
                    OnLine line = new OnLine(pA + (tA * d * R), pB - (tB * d));
                    // The joint lies R/(1+R) of the way along the handle line, at distance d*R
                    // from the first handle, so with R=1 it is the midpoint.
                    On3dPoint P = line.PointAt(R * d / (d + R * d));
                    if (P.DistanceTo(pA) > OnUtil.On_ZERO_TOLERANCE && P.DistanceTo(pB) > OnUtil.On_ZERO_TOLERANCE)
                    {
                        segment_A = new OnArc();
                        if (!segment_A.Create(pA, tA, P))
                        {
                            return false;
                        }
                        segment_B = new OnArc();
                        if (!segment_B.Create(pB, -tB, P))
                        {
                            return false;
                        }
                        solution = JoinArcs(segment_A, segment_B);
                        return true;
                    }
                }
            }
            
            // if all else fails, just pass a single arc back.
            segment_A = null;
            segment_B = null;

            solution = Component_PolyArc.Curve_SED(pA, pB, tA);
            // Both segments stay null, and the result depends only on Curve_SED returning a curve.
            return (solution != null);
        }
    }
}
