// Stand-in for the node-editor host: the preview conduit. No renderer is built; the conduit
// records what would be drawn (points, arrows) so that the host can print it.
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using RMA.OpenNURBS;

namespace Grasshopper.Display
{
  public enum GH_ConduitChannel { Display }
  public enum GH_ConduitAttributes { NormalObject, SelectedObject }

  public interface IGH_ConduitClippingBox
  {
    void Grow(On3dPoint p);
  }

  public interface IGH_ConduitBucket
  {
    void Grow(IGH_ConduitClippingBox Conduit);
    void Draw(GH_Conduit Conduit, GH_ConduitChannel channel);
    bool Expired { get; set; }
    IGH_ActiveObject Owner { get; }
  }

  public class GH_Conduit : IGH_ConduitClippingBox
  {
    readonly List<IGH_ConduitBucket> m_buckets = new List<IGH_ConduitBucket>();
    public readonly List<string> Drawn = new List<string>();
    public readonly OnBoundingBox Box = new OnBoundingBox();
    GH_ConduitAttributes m_attr = GH_ConduitAttributes.NormalObject;

    public void AddBucket(IGH_ConduitBucket b) { if (b != null && !m_buckets.Contains(b)) m_buckets.Add(b); }
    public void Grow(On3dPoint p) { Box.Set(p, true); }
    public void SetupAttributes(GH_ConduitAttributes a) { m_attr = a; }
    string Style { get { return m_attr == GH_ConduitAttributes.SelectedObject ? " (selected)" : ""; } }
    public void DrawPoint(On3dPoint p) { Drawn.Add("point " + p + Style); }
    /// <summary>An arrow head at the point along the direction; angle and sizes are screen settings.</summary>
    public void DrawArrowMarker(On3dPoint p, On3dVector dir, double angle, int size, int width)
    {
      On3dVector d = new On3dVector(dir); d.Unitize();
      Drawn.Add("arrow at " + p + " along " + d + Style);
    }

    /// <summary>Draws every bucket once (the host's redraw).</summary>
    public void Redraw()
    {
      Drawn.Clear();
      foreach (IGH_ConduitBucket b in m_buckets) { b.Grow(this); b.Draw(this, GH_ConduitChannel.Display); }
    }
  }

  /// <summary>Draws a list of points for its owner.</summary>
  public class GH_PointBucket : IGH_ConduitBucket
  {
    readonly IGH_ActiveObject m_owner;
    readonly List<On3dPoint> m_points;
    public GH_PointBucket(IGH_ActiveObject owner, List<On3dPoint> points) { m_owner = owner; m_points = points; }
    public void Grow(IGH_ConduitClippingBox c) { foreach (On3dPoint p in m_points) c.Grow(p); }
    public void Draw(GH_Conduit c, GH_ConduitChannel ch)
    {
      c.SetupAttributes(m_owner.Attributes.Selected ? GH_ConduitAttributes.SelectedObject : GH_ConduitAttributes.NormalObject);
      foreach (On3dPoint p in m_points) c.DrawPoint(p);
    }
    public bool Expired { get; set; }
    public IGH_ActiveObject Owner { get { return m_owner; } }
  }
}
