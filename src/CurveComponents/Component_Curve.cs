/*
 * Builds a uniform NURBS curve that uses the input points as its control points, then outputs the
 * curve, its length and its parameter domain. SolveInstance reads the degree and periodic flag
 * first, rejects degrees outside 1 to 11, drops null points and needs at least two points before
 * it builds anything. A failed build sets the curve to null, so no output is set and no message is
 * added.
 */
using System;
using System.Collections.Generic;
using GH_IO.Serialization;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using RMA.OpenNURBS;

namespace CurveComponents
{
  public class Component_Curve : GH_Component
  {
    /// <summary>
    /// Initializes a new instance of the Component_Curve class.
    /// </summary>
    public Component_Curve()
      : base("Curve", "Crv", "Create a nurbs curve from control points.", "Curve", "Spline")
    {
    }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.Register_PointParam("Vertices", "V", "Curve control points", true);
      // Degree defaults to 3, which is passed on as order 4.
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
      // If either value cannot be read, the method returns before any points are gathered and sets
      // no output.
      if (!DA.GetData<GH_Integer>(1, out iDeg)) return;
      if (!DA.GetData<GH_Boolean>(2, out isPeriodic)) return;

      // Test for a valid degree.
      if (iDeg.Value < 1 || iDeg.Value > 11)
      {
        // A degree such as 0 or 12 stops the solve here with a warning.
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, String.Format("Invalid curve degree ({0})", iDeg));
        return;
      }

      // Gather the Crv Control Points.
      List<GH_Point> ghPoints = new List<GH_Point>();
      if (!DA.GetDataList(0, ghPoints)) return;

      // Upcast the Polyline Array.
      List<On3dPoint> crvPoints = new List<On3dPoint>();
      foreach (GH_Point ghPoint in ghPoints)
      {
        // Null items are skipped, so five inputs with one null build from four points.
        if (ghPoint != null)
          crvPoints.Add(ghPoint.Point);
      }

      // Test for Invalid Polylines.
      if (crvPoints.Count < 2)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Insufficient vertices for a curve");
        return;
      }

      // Create a uniform nurbs curve from the control points.
      OnNurbsCurve crv = new OnNurbsCurve();

      if (isPeriodic.Value)
      {
        // OpenNURBS takes the order (degree plus one), so degree 3 passes 4; the leading 3 is the
        // point dimension.
        if (!crv.CreatePeriodicUniformNurbs(3, iDeg.Value + 1, crvPoints.ToArray()))
        {
          // Setting the curve to null makes the check below skip all three outputs.
          crv = null;
        }
      }
      else
      {
        if (!crv.CreateClampedUniformNurbs(3, iDeg.Value + 1, crvPoints.ToArray()))
        {
          crv = null;
        }
      }

      // Return the Nurbs Curve.
      if (crv != null)
      {
        DA.SetData(0, crv);

        // Return the Curve Length.
        double len = 0.0;
        // If the length cannot be computed, 0.0 is output so the Length output still carries a
        // value.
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
      get { return new Guid("{DDE71AEF-D6ED-40a6-AF98-6B0673983C82}"); }
    }

    protected override System.Drawing.Bitmap Internal_Icon_24x24
    {
      get { return Properties.Resources.Custom_24x24_NurbsCurve; }
    }
  }
}
