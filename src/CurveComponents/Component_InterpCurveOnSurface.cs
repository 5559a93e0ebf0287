/*
 * Builds a curve lying on a surface that passes through points given in the surface's parameter
 * space. The x and y values of each input point are used as the surface u and v parameters, and z
 * is ignored. At least two points are needed. The closed flag is turned into 0 or 1 for
 * RhinoInterpolatePointsOnSurface, which also receives the active document's absolute tolerance.
 * On success the curve, its length and its domain are output; a null result adds a warning
 * instead.
 */
using System;
using System.Collections.Generic;
using GH_IO.Serialization;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using RMA.OpenNURBS;
using RMA.Rhino;

namespace CurveComponents
{
  public class Component_InterpCurveOnSurface : GH_Component
  {
    /// <summary>
    /// Initializes a new instance of the Component_InterpCurveOnSurface class.
    /// </summary>
    public Component_InterpCurveOnSurface()
      : base("Curve On Surface", "CrvSrf", "Create an interpolated curve through a set of points on a surface.", "Curve", "Spline")
    {
    }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.Register_SurfaceParam("Surface", "S", "Base surface", false);
      pManager.Register_PointParam("UV coordinates", "uv", "{v} coordinates of interpolation points", true);
      // The closed flag defaults to false, giving an open curve.
      pManager.Register_BooleanParam("Closed", "C", "Closed curve", false, false);

      // Hide the preview of the base surface.
      pManager.get_Param(0).Hidden = true;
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
      GH_Surface iSrf = null;
      GH_Boolean iClosed = null;
      if (!DA.GetData<GH_Surface>(0, out iSrf)) return;
      // An invalid surface ends the solve before the flag and points are read.
      if (!iSrf.IsValid) return;
      if (!DA.GetData<GH_Boolean>(2, out iClosed)) return;

      // Gather the Crv Control Points.
      List<GH_Point> ghPoints = new List<GH_Point>();
      if (!DA.GetDataList(1, ghPoints)) return;

      // Upcast the Polyline Array.
      ArrayOn2dPoint crvPoints = new ArrayOn2dPoint();
      foreach (GH_Point ghPoint in ghPoints)
      {
        if (ghPoint != null)
        {
          On3dPoint pt = ghPoint.Point;
          // Only each point's x and y are kept as the surface parameter pair.
          if (pt != null)
            crvPoints.Append(pt.x, pt.y);
        }
      }

      // Test for Invalid Polylines.
      if (crvPoints.Count() < 2)
      {
        // For example, a single point or an all-null list stops the solve here.
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Insufficient points for a curve");
        return;
      }

      // Convert Bool to Int.
      int closed = 0;
      // The interpolation call takes an int, so true becomes 1 and false becomes 0.
      if (iClosed.Value) closed = 1;
      
      // Create a curve from the sequence.
      OnCurve crv = RhUtil.RhinoInterpolatePointsOnSurface(iSrf.Surface, crvPoints, closed, RhUtil.RhinoApp().ActiveDoc().AbsoluteTolerance(), 1);

      // Check validity.
      if (crv != null)
      {
        // The curve is wrapped in a GH_Curve before it is set on the output.
        DA.SetData(0, new GH_Curve(crv));

        double len = 0.0;
        if (crv.GetLength(ref len))
        {
          DA.SetData(1, len);
        }
        else
        {
          // If the length cannot be computed, 0.0 is output.
          DA.SetData(1, 0.0);
        }
  
        DA.SetData(2, crv.Domain());
      }
      else
      {
        // This is the only failure in this method that adds a message after the inputs pass
        // validation.
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Curve on surface interpolation failed");
      }
    }

    public override Guid ComponentGuid
    {
      get { return new Guid("{FFE2DBED-9B5D-4f91-8FE3-10C8961AC2F8}"); }
    }

    protected override System.Drawing.Bitmap Internal_Icon_24x24
    {
      get { return Properties.Resources.Custom_24x24_CrvOnSrf; }
    }
  }
}
