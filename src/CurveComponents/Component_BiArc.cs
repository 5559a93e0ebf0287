/*
 * Fits a bi-arc, two arcs joined end to end, to a start point and tangent, an end point and
 * tangent, and a ratio. The fit is delegated to BiArc.Solve, and the component outputs both arcs
 * and the joined curve. A nested bucket adds to the viewport preview: BakePreview registers it
 * with the conduit, and on each display pass it reads the arcs already stored in output 0 and
 * draws an arrow at the end of each. The arrows therefore show the result of the last solve.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using RMA.OpenNURBS;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Parameters;
using CurveComponents.Properties;
using Grasshopper.Plugin;
using Grasshopper.Display;

namespace CurveComponents
{
  public class Component_BiArc : GH_Component
  {
    /// <summary>
    /// Created on the first BakePreview and reused afterwards, so the same bucket instance is added
    /// on every preview pass.
    /// </summary>
    protected BiArc_Bucket m_biarc_bucket;

    public class BiArc_Bucket : IGH_ConduitBucket
    {
      Component_BiArc m_owner;
      public BiArc_Bucket(Component_BiArc nOwner)
      {
        m_owner = nOwner;
      }

      void IGH_ConduitBucket.Grow(IGH_ConduitClippingBox Conduit)
      {
        // Do nothing
      }

      /// <summary>
      /// Only the Display channel draws anything; the owner's selection state picks selected or
      /// normal drawing attributes before any arrow is drawn.
      /// </summary>
      void IGH_ConduitBucket.Draw(GH_Conduit Conduit, GH_ConduitChannel channel)
      {
        if (Conduit == null)
          return;
        if (channel != GH_ConduitChannel.Display)
          return;
        if (m_owner == null)
          return;
        try
        {
          if (m_owner.Attributes.Selected)
            Conduit.SetupAttributes(GH_ConduitAttributes.SelectedObject);
          else
            Conduit.SetupAttributes(GH_ConduitAttributes.NormalObject);

          // Reads output 0, the first arcs, from the owner's volatile data, so drawing needs no
          // new solve; null branches and null arcs are skipped.
          GH_Structure<GH_Arc> branches = m_owner.Params.Output[0].VolatileData as GH_Structure<GH_Arc>;
          foreach (List<GH_Arc> curves in branches.Branches)
          {
            if (curves == null)
              continue;

            foreach (GH_Arc c in curves)
            {
              if (c == null)
                continue;
              On3dPoint e = c.EndPoint();
              // The tangent at the domain maximum is the arc's direction at its end point, so the
              // arrow sits at the end and points along the arc.
              On3dVector v = c.TangentAt(c.Domain().Max());
              Conduit.DrawArrowMarker(e, v, -Math.PI / 2.0, 10, 2);
            }            
          }
        }
        catch
        { 
         // ignore errors during conduit paint
        } 
      }

      /// <summary>
      /// Reports not expired and discards any assignment.
      /// </summary>
      bool IGH_ConduitBucket.Expired { get { return false; } set { } }
      IGH_ActiveObject IGH_ConduitBucket.Owner { get { return m_owner; } }


    }

    public Component_BiArc()
      : base("BiArc", "BiArc", "Create a bi-arc based on endpoints and tangents.", "Curve", "Primitive") { }

    override protected void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.Register_PointParam("Start Point", "S", "Start point of bi-arc.");
      pManager.Register_VectorParam("Start Tangent", "Ts", "Tangent vector at start of bi-arc.");
      pManager.Register_PointParam("End Point", "E", "End point of bi-arc.");
      pManager.Register_VectorParam("End Tangent", "Te", "Tangent vector at end of bi-arc.");
      pManager.Register_DoubleParam("Ratio", "R", "Ratio of bi-arc segment weight", 0.5);
    }

    override protected void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.Register_ArcParam("First arc", "A1", "First segment of bi-arc curve");
      pManager.Register_ArcParam("Second arc", "A2", "Segment segment of bi-arc curve");
      pManager.Register_CurveParam("Bi-Arc", "B", "Resulting bi-arc.");
      // Both single arcs are hidden in the preview, leaving the joined curve in output 2 as the
      // previewed geometry.
      pManager.get_Param(0).Hidden = true;
      pManager.get_Param(1).Hidden = true;
    }

    public override void BakePreview(GH_Conduit iConduit)
    {
      base.BakePreview(iConduit);
      if (iConduit != null)
      {
        if (m_biarc_bucket == null)
          m_biarc_bucket = new BiArc_Bucket(this);
        iConduit.AddBucket(m_biarc_bucket);
      }
    }

    override protected void SolveInstance(IGH_DataAccess DA)
    {
      GH_Point nSPoint = null;
      GH_Vector nSTangent = null;
      GH_Point nEPoint = null;
      GH_Vector nETangent = null;
      double nRatio = 0.0;

      if (!DA.GetData(0, out nSPoint)) { return; }
      if (!DA.GetData(1, out nSTangent)) { return; }
      if (!DA.GetData(2, out nEPoint)) { return; }
      if (!DA.GetData(3, out nETangent)) { return; }
      if (!DA.GetData(4, out nRatio)) { return; }

      // A NaN ratio ends the solve silently, as do the invalid points or vectors below; only a
      // failed fit raises an error message.
      if (double.IsNaN(nRatio)) { return; }
      if (!nSPoint.IsValid) { return; }
      if (!nSTangent.IsValid) { return; }
      if (!nEPoint.IsValid) { return; }
      if (!nETangent.IsValid) { return; }

      OnArc arc1;
      OnArc arc2;
      OnCurve biarc;
      if (!BiArc.Solve(nSPoint.Point, nSTangent, nEPoint.Point, nETangent, nRatio, out arc1, out arc2, out biarc))
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "BiArc could not be fitted");
        return;
      }

      DA.SetData(0, arc1);
      DA.SetData(1, arc2);
      DA.SetData(2, biarc);

    }

    /// <summary>
    /// Gets the unique ID for this component. Do not change this ID after release.
    /// </summary>
    public override Guid ComponentGuid
    {
      get { return new Guid("{75F4B0FD-9721-47b1-99E7-9C098B342E67}"); }
    }

    ///<summary>
    /// Provides an Icon for every component that will be visible in the User Interface.
    /// Icons need to be 24x24 pixels.
    ///</summary>
    protected override System.Drawing.Bitmap Internal_Icon_24x24
    { get { return Resources.Custom_24x24_BiArc; } }
  }
}
