/*
 * Fits a NURBS curve that passes through the input points using RhinoInterpCurve, then outputs the
 * curve, its length and its domain. Input handling checks the degree range of 1 to 11, drops null
 * points and needs at least two points. In periodic mode, the first point is appended again
 * whenever the list does not already end on it, so the interpolated sequence forms a seam. The
 * final argument passed to RhinoInterpCurve is 3 in periodic mode and 1 otherwise. When
 * interpolation returns null, nothing is output and no message is added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GH_IO.Serialization;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using RMA.OpenNURBS;
using RMA.Rhino;

namespace CurveComponents
{
  public class Component_InterpCurve : GH_Component
  {
    /// <summary>
    /// Initializes a new instance of the Component_InterpCurve class.
    /// </summary>
    public Component_InterpCurve()
      : base("Interpolate", "IntCrv", "Create an interpolated curve through a set of points.", "Curve", "Spline")
    {
    }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.Register_PointParam("Vertices", "V", "Interpolation points", true);
      pManager.Register_IntegerParam("Degree", "D", "Curve degree", 3, false);
      pManager.Register_BooleanParam("Periodic", "P", "Periodic curve", false, false);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.Register_CurveParam("Curve", "C", "Resulting nurbs curve");
      pManager.Register_DoubleParam("Length", "L", "Curve length");
      pManager.Register_IntervalParam("Domain", "D", "Curve domain");
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      // Validate the results.
      GH_Integer iDeg = null;
      GH_Boolean isPeriodic = null;
      // A missing degree or periodic flag ends the solve before any points are read.
      if (!DA.GetData<GH_Integer>(1, out iDeg)) return;
      if (!DA.GetData<GH_Boolean>(2, out isPeriodic)) return;

      // Test for a valid degree.
      if (iDeg.Value < 1 || iDeg.Value > 11)
      {
        // A degree such as 0 or 12 stops the solve here with a warning.
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, String.Format("Invalid curve degree ({0})", iDeg));
        return;
      }

      // Gather the Polyline Vertices to Interpolate.
      List<GH_Point> ghPoints = new List<GH_Point>();
      if (!DA.GetDataList(0, ghPoints)) return;

      // Upcast the Polyline Array.
      List<On3dPoint> crvPoints = new List<On3dPoint>();
      foreach (GH_Point ghPoint in ghPoints)
      {
        // Null items are skipped, so the point count checked below counts only real points.
        if (ghPoint != null)
          crvPoints.Add(ghPoint.Point);
      }

      // Test for Invalid Polylines.
      if (crvPoints.Count < 2)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Insufficient vertices for a curve");
        return;
      }

      // Probe for a closed curve.
      if (isPeriodic.Value && crvPoints[0].DistanceTo(crvPoints[crvPoints.Count - 1]) > 4.94e-322)
      {
        // Any measurable gap between the first and last point counts as open, so points A, B, C
        // become A, B, C, A.
        crvPoints.Add(new On3dPoint(crvPoints[0])); // Create a seam.
      }

      // Convert the list to an On3dPointArray.
      On3dPointArray points = new On3dPointArray();
      // The points are copied into an On3dPointArray because the interpolation call takes that
      // type.
      foreach (On3dPoint pt in crvPoints)
      {
        points.Append(pt);
      }

      // Interpolate a nurbs curve through the points.
      OnNurbsCurve crv = null;
      // Only the final argument differs between the two branches: 3 when periodic and 1 otherwise.
      if (isPeriodic.Value)
        crv = RhUtil.RhinoInterpCurve(iDeg.Value, points, null, null, 3);
      else
        crv = RhUtil.RhinoInterpCurve(iDeg.Value, points, null, null, 1);

      // Return the Nurbs Curve.
      if (crv != null)
      {
        DA.SetData(0, crv);

        // Return the Curve Length.
        double len = 0.0;
        // If the length cannot be computed, 0.0 is output.
        if (crv.GetLength(ref len))
        {
          DA.SetData(1, len);
        }
        else
        {
          DA.SetData(1, 0.0);
        }

        // Return the Domain.
        DA.SetData(2, crv.Domain());
      }
    }

    public override Guid ComponentGuid
    {
      get { return new Guid("{F5EA9D41-F062-487e-8DBF-7666CA53FBCD}"); }
    }

    protected override System.Drawing.Bitmap Internal_Icon_24x24
    {
      get { return Properties.Resources.Custom_24x24_InterpCrv; }
    }
  }
}
