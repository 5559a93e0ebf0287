/*
 * Builds a tangent-continuous chain of arc and line segments through a list of vertices.
 * SolveInstance makes the first segment either the arc through the first three points or, when a
 * start tangent is given, the arc from point 0 to point 1 that leaves along it. Every later
 * segment runs from the previous vertex to the next and leaves along the end tangent of the
 * segment before it. Curve_SED and ARC_SED build those tangent-led arcs, Curve3Pt builds the
 * three-point start, and closing appends a curve from BiArc.Solve that joins the end back to the
 * start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using RMA.OpenNURBS;

namespace CurveComponents
{
  /// <summary>
  /// Constructs a polyarc from a number of points and optional start tangent.
  /// </summary>
  public class Component_PolyArc : GH_Component
  {
    public Component_PolyArc()
      : base("Poly Arc", "PArc", 
      "Create a polycurve consisting of arc and line segments.",
      "Curve", "Spline")
    {
    }
    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.Register_PointParam("Vertices", "V", "Polyarc vertex coordinates", true);
      pManager.Register_VectorParam("Tangent", "T", "Optional tangent vector at start.", false);
      pManager.Register_BooleanParam("Closed", "C", "Close the polyarc curve.", false, false);

      // An absent tangent leaves vStart null, which selects the plain two-point line or the
      // three-point start below.
      pManager[1].Optional = true;
    }
    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.Register_CurveParam("PolyArc", "Crv", "Resulting polyarc curve");
    }
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      On3dVector vStart = null;
      bool bClosed = false;

      List<GH_Point> ghPoints = new List<GH_Point>();
      if (!DA.GetDataList<GH_Point>(0, ghPoints)) { return; }
      DA.GetData<On3dVector>(1, out vStart);
      if (!DA.GetData<bool>(2, out bClosed)) { return; }
      ghPoints = DA.Util_RemoveNullRefs<GH_Point>(ghPoints);
      if (ghPoints.Count < 2)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Insufficient points for a polyarc.");
        return;
      }
      if (ghPoints.Count == 2)
      {
        if (vStart == null)
        {
          if (bClosed)
          {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Closed, linear polyarc between two points is not possible.");
          }
          DA.SetData(0, new OnLine(ghPoints[0].Point, ghPoints[1].Point));
          return;
        }
        OnCurve cC = Curve_SED(ghPoints[0].Point, ghPoints[1].Point, vStart);
        if (cC == null)
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Polyarc input is invalid");
          return;
        }
        // With two points and a tangent, closing replaces the arc with its full circle; a line
        // result is passed out unclosed.
        if (bClosed && cC.IsArc())
        {
          OnArcCurve arc = (OnArcCurve)cC;
          cC = new OnArcCurve( new OnCircle(arc.m_arc));
        }
        DA.SetData(0, cC);
        return;
      }
      OnPolyCurve polyArc = new OnPolyCurve();
      OnCurve c0 = null;
      int iInd = 0;
      if (vStart == null)
      {
        // The three-point arc uses vertices 0 to 2, so the loop resumes at 3; the tangent start
        // uses only 0 and 1, so it resumes at 2.
        c0 = Curve3Pt(ghPoints[0].Point, ghPoints[1].Point, ghPoints[2].Point);
        iInd = 3;
      }
      else
      {
        c0 = Curve_SED(ghPoints[0].Point, ghPoints[1].Point, vStart);
        iInd = 2;
      }
      if (c0 == null) { return; }
      polyArc.AppendAndMatch(c0);

      for (int ind = iInd; ind < ghPoints.Count; ind++)
      {
        // Each new segment starts where the last one ended and leaves along its end tangent, so
        // consecutive segments share both position and tangent.
        c0 = Curve_SED( ghPoints[ind - 1].Point, ghPoints[ind].Point, c0.TangentAt(c0.Domain().Max()));
        if (c0 == null) { return; }
        polyArc.AppendAndMatch(c0);
      }
      if (bClosed)
      {
        OnInterval iDom = polyArc.Domain();
        OnArc aStart = null;
        OnArc aEnd = null;
        OnCurve cC = null;
        // Only the cC output is appended; when it is null, the polyarc is returned open.
        BiArc.Solve(polyArc.PointAtEnd(), polyArc.TangentAt(iDom.Max()),
                    polyArc.PointAtStart(), polyArc.TangentAt(iDom.Min()), out aStart, out aEnd, out cC);
        if (cC != null)
        {
          polyArc.AppendAndMatch(cC);
        }
      }
      DA.SetData(0, polyArc);
    }

    /// <summary>
    /// Returns null when A and C coincide. Returns a line when AB and AC are parallel or opposite,
    /// rounding noise aside. Otherwise it returns the arc through all three points.
    /// </summary>
    public static OnCurve Curve3Pt(On3dPoint A, On3dPoint B, On3dPoint C)
    {
      // When B lies on line AC, the result runs from A to C, so B lies on it only if it sits
      // between A and C.
      On3dVector vAB = B - A;
      On3dVector vAC = C - A;
      if (vAC.Length() == 0.0) { return null; }
      vAB.Unitize();
      vAC.Unitize();
      if (OnUtil.ON_CrossProduct(vAB, vAC).IsTiny())
      {
        OnLine line = new OnLine(A, C);
        return new OnLineCurve(line);
      }
      OnArc arc = new OnArc(A, B, C);
      return new OnArcCurve(arc);
    }

    public static OnCurve Curve_SED(On3dPoint S, On3dPoint E, On3dVector D)
    {
      // IsParallelTo reports nonzero for both parallel and antiparallel directions within 1
      // degree, so a tangent pointing toward E, or straight away from it, yields the straight S-E
      // segment.
      On3dVector vDir = E - S;
      if (vDir.Length() == 0)
      {
        return null;
      }
      vDir.Unitize();
      D.Unitize();

      if (vDir.IsParallelTo(D, 1.0 * OnUtil.On_DEGREES_TO_RADIANS) != 0)
      {
        OnLine line = new OnLine(S, E);
        return new OnLineCurve(line);
      }
      OnArc arc = ARC_SED(S, E, D);
      return new OnArcCurve(arc);
    }
    /// <summary>
    /// Builds the arc from S to E that leaves S along D. It does this by finding the arc's
    /// midpoint. Returns null when no arc fits, as when D runs along the chord.
    /// </summary>
    public static OnArc ARC_SED(On3dPoint S, On3dPoint E, On3dVector D)
    {
      On3dVector vS = new On3dVector(D);
      On3dVector vDir = E - S;
      if (vDir.Length() == 0) { return null; }
      vDir.Unitize();
      vS.Unitize();
      // The unit bisector of tangent and chord points from S to the arc's midpoint, at a distance
      // of half the chord divided by the cosine of half the tangent-chord angle. For example,
      // S=(0,0,0), E=(1,1,0) and D=(1,0,0) give 0.5*1.414/0.924=0.765, which reaches
      // (0.707,0.293,0), the midpoint of the quarter circle centred at (0,1,0).
      On3dVector vXAxis = vDir + vS;
      vXAxis.Unitize();
      vXAxis *= 0.5 * (S.DistanceTo(E) / (vXAxis * vS));

      OnArc arc = new OnArc();
      return arc.Create(S, S + vXAxis, E) ? arc : null;
    }
    public override Guid ComponentGuid
    {
      get { return new Guid("{7159EF59-E4EF-44b8-8CB2-91231E278292}"); }
    }
    protected override System.Drawing.Bitmap Internal_Icon_24x24
    {
      get { return Properties.Resources.Custom_24x24_Polyarc; }
    }
  }
}
