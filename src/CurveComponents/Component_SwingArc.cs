/*
 * Reads a list of centre points and a starting radius and chains spheres through the points. Each
 * sphere is centred on the next point and touches the one before, and the list is written to
 * output 2. Null points are removed first, at least two points must remain, and the radius is made
 * positive and must not be effectively zero. The component is hidden from the toolbar.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using RMA.OpenNURBS;
using Grasshopper.Kernel.Types;
using CurveComponents.Properties;

namespace CurveComponents
{
  public class Component_SwingArc : GH_Component
  {
    public Component_SwingArc() : 
      base("Swing Arc", "Swing", "Create a polycurve consisting of arcs defined by center points.", "Curve", "Spline")
    {
    }
    public override GH_Exposure Exposure
    {
      get
      {
        return Grasshopper.Kernel.GH_Exposure.hidden;
      }
    }

    override protected void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.Register_PointParam("Centers", "C", "Center points for swing arc segments", true);
      pManager.Register_PlaneParam("Plane", "P", "Optional plane for swing arc solution. If omitted, the best fit plane is used.");
      pManager.Register_DoubleParam("Radius", "R", "Radius for first swing segment");
      // The plane input may be left empty; the solve reads it but carries on when it is absent.
      pManager.get_Param(1).Optional = true;
    }

    override protected void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.Register_CurveParam("Curve A", "A", "First resulting swing arc curve");
      pManager.Register_CurveParam("Curve B", "B", "Second resulting swing arc curve");
      pManager.Register_CircleParam("Circles", "C", "Tangent circles that define the swing curves");
      pManager.get_Param(2).Hidden = true;
    }

    override protected void SolveInstance(IGH_DataAccess DA)
    {
      List<GH_Point> plist = new List<GH_Point>();
      if (!DA.GetDataList(0, plist))
        return;
      plist = DA.Util_RemoveNullRefs(plist);
      if (!DA.Util_EnsureNonNullCount(plist, 2))
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Insufficient points for a Swing curve, you need at least 2");
        return;
      }

      double r0 = 0.0;
      // The radius is input 2; input 1 is the optional plane.
      if (!DA.GetData(2, out r0))
        return;
      // A negative radius is accepted and made positive, so -2 behaves as 2.
      if (r0 < 0)
        r0 = -r0;
      if (r0 < 1e-16)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Radius cannot be zero");
        return;
      }

      GH_Plane plane = null;
      DA.GetData(1, out plane);

      List<OnSphere> spheres = BaseSpheres(plist, r0);
      DA.SetDataList(2, spheres);
    }

    /// <summary>
    /// Each sphere's radius is the distance from its centre to the nearest point on the previous
    /// sphere, so consecutive spheres touch there. Example: centres (0,0,0) and (5,0,0) with r0=1
    /// give radii 1 and 4, meeting at (1,0,0). A further centre inside the last sphere, such as
    /// (5,3,0), gets radius 1 and touches it from inside at (5,4,0).
    /// </summary>
    List<OnSphere> BaseSpheres( List<GH_Point> cp,double r0 )
    {
      List<OnSphere> rc = new List<OnSphere>(cp.Count);
      OnSphere s0 = new OnSphere(cp[0].Point, r0);
      rc.Add(s0);
      for(int i=1; i < cp.Count; i++ )
      {
        On3dPoint p0 = s0.ClosestPointTo(cp[i].Point);
        s0 = new OnSphere(cp[i].Point,cp[i].Point.DistanceTo(p0));
        rc.Add(s0);
      }
      return rc;
    }

    /// <summary>
    /// Gets the unique ID for this component. Do not change this ID after release.
    /// </summary>
    public override Guid ComponentGuid
    {
      get { return new Guid("{3EDC4FBD-24C6-43de-AAA8-5BDF0704373D}"); }
    }

    ///<summary>
    /// Provides an Icon for every component that will be visible in the User Interface.
    /// Icons need to be 24x24 pixels.
    ///</summary>
    override protected System.Drawing.Bitmap Internal_Icon_24x24
    { get { return null; } }

  }
}
