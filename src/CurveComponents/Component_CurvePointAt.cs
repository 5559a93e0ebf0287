/*
 * Turns each incoming curve into the point at a chosen fraction of its arc length, and draws a
 * slider on the canvas to set that fraction. The attributes class lays out a rail with a 30-pixel
 * grip placed by the owner's Parameter. Mouse drags turn horizontal movement back into a new
 * Parameter and expire the solution, and the context menu presets do the same.
 * CollectVolatileData_FromSources walks every source tree branch by branch and evaluates curves at
 * Parameter, keeping the input paths. The fraction is saved and restored both through Write/Read
 * and through the LoadState/SaveState pair.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

using GH_IO.Serialization;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Display;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace CurveComponents
{
  public class Attributes_CurvePointAt : GH_ResizableAttributes<Component_CurvePointAt>
  {
    /// <summary>
    /// Set by a left-click on the grip and cleared on the next mouse-up; RespondToMouseMove changes
    /// the parameter only while it is set.
    /// </summary>
    private bool m_drag = false;
    /// <summary>
    /// The drag start point and the parameter value at that moment; each move is measured from
    /// these, so the value never drifts from accumulated rounding.
    /// </summary>
    private PointF m_pre_drag_point = new PointF();
    private double m_pre_drag_param = 0.0;
    /// <summary>
    /// Cached capsule; ExpireLayout_Internal nulls it so that Render_CreateUIObjects rebuilds it at
    /// the new bounds.
    /// </summary>
    private GH_Capsule m_box = null;
    /// <summary>
    /// The rail is the bounding box inset by 10 px left and right and 2 px top and bottom, and the
    /// grip slides inside it.
    /// </summary>
    private Rectangle m_rail;
    private Rectangle m_grip;

    public Attributes_CurvePointAt(Component_CurvePointAt owner) : base(owner)
    {
      m_pivot = new PointF(0.0f, 0.0f);
      // Starting size of 120x20; Layout_Internal moves it to the pivot and enforces the minimum.
      m_boundingbox = new RectangleF(0.0f, 0.0f, 120.0f, 20.0f);
    }

    /// <summary>
    /// Only the left and right edges resize (8 px bands); the height stays fixed.
    /// </summary>
    protected override System.Windows.Forms.Padding SizingBorders { get { return new System.Windows.Forms.Padding(8, 0, 8, 0); } }
    protected override System.Drawing.Size MinimumSize { get { return new System.Drawing.Size(80, 20); } }

    /// <summary>
    /// Only a left click inside the grip starts a drag; Capture keeps mouse events coming here
    /// until RespondToMouseUp returns Release.
    /// </summary>
    public override GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e)
    {
      if ((e.Button == System.Windows.Forms.MouseButtons.Left) && (m_grip.Contains(GH_Convert.ToPoint(e.CanvasLocation))))
      {
        m_owner.TriggerAutoSave();
        m_drag = true;
        m_pre_drag_point = e.CanvasLocation;
        m_pre_drag_param = m_owner.Parameter;
        return GH_ObjectResponse.Capture;
      }
      return base.RespondToMouseDown(sender, e);
    }

    /// <summary>
    /// The full travel of the grip (rail width minus grip width) equals a change of 1.0 in the
    /// parameter; e.g. at width 120 the travel is 100-30=70 px, so dragging 35 px right from 0.5
    /// gives 1.0.
    /// </summary>
    public override GH_ObjectResponse RespondToMouseMove(GH_Canvas sender, GH_CanvasMouseEvent e)
    {
      // With eps at zero, the clamp below keeps the parameter in [0, 1].
      const double eps = 0.0;
      if (m_drag && (e.Button == MouseButtons.Left))
      {
        double screen_delta = e.CanvasX - m_pre_drag_point.X;
        // The 80 px minimum width keeps this positive: rail 60 minus grip 30 gives 30.
        double screen_domain = m_rail.Width - m_grip.Width;
        double f = screen_delta / screen_domain;

        double param = m_pre_drag_param + f;
        param = Math.Max(param, 0.0 + eps);
        param = Math.Min(param, 1.0 - eps);
        // Rounds to three decimals, so drags yield values like 0.347 while menu presets can hold
        // 1/3 exactly.
        param = Math.Round(param, 3);

        m_owner.Parameter = param;
        // Starts a new solution so the output points follow the slider during the drag.
        m_owner.ExpireSolution(true);
        return GH_ObjectResponse.Handled;
      }

      return base.RespondToMouseMove(sender, e);
    }

    public override GH_ObjectResponse RespondToMouseUp(GH_Canvas sender, GH_CanvasMouseEvent e)
    {
      // Any button release ends a drag in progress.
      if (m_drag)
      {
        m_drag = false;
        return GH_ObjectResponse.Release;
      }
      return base.RespondToMouseUp(sender, e);
    }

    protected override void ExpireLayout_Internal()
    {
      m_box = null;
    }

    /// <summary>
    /// The height is always forced to 20 and the width to at least 80.
    /// </summary>
    protected override void Layout_Internal()
    {
      float width = Math.Max(m_boundingbox.Width, MinimumSize.Width);
      float height = MinimumSize.Height;
      m_boundingbox = new RectangleF(m_pivot, new SizeF(width, height));
      m_contentbox = m_boundingbox;

      //Rail
      m_rail = GH_Convert.ToRectangle(BoundingBox);
      // Inflate with negative amounts shrinks each side, e.g. 120x20 becomes 100x16.
      m_rail.Inflate(-10, -2);

      //Grip
      m_grip = m_rail;
      m_grip.Width = 30;
      double screen_domain = m_rail.Width - m_grip.Width;
      // The grip's left edge sits at rail.X + travel × Parameter; e.g. travel 70 and 0.5 give an
      // offset of 35, cast to int below.
      double offset = screen_domain * m_owner.Parameter;
      m_grip.X = (int)(m_rail.X + offset);
    }

    protected override void Render_CreateUIObjects(GH_Canvas iCanvas)
    {
      // Keeps reusing the cached capsule until the layout expires.
      if (m_box != null) { return; }
      m_box = new GH_Capsule(BoundingBox, GH_Palettes.DefaultPalette(m_owner));
      m_box.AddInputGrip(InputGrip.Y);
      m_box.AddOutputGrip(OutputGrip.Y);
    }

    /// <summary>
    /// The wire channel draws incoming connections; the object channel draws the capsule and then
    /// the slider on top. It relies on m_box having been built by Render_CreateUIObjects.
    /// </summary>
    protected override void Render_Internal(GH_Canvas iCanvas, GH_CanvasChannel iChannel)
    {
      if (iChannel == GH_CanvasChannel.Wires) { RenderConnections(iCanvas.Painter, m_owner.Sources); }
      if (iChannel == GH_CanvasChannel.Objects)
      {
        m_box.Render(iCanvas.Graphics, Selected, m_owner.Locked, m_owner.Hidden);

        #region rail

        SolidBrush sld_brush = new SolidBrush(Color.FromArgb(150, Color.White));
        iCanvas.Graphics.FillRectangle(sld_brush, m_rail);
        sld_brush.Dispose();

        GH_GraphicsUtil.RectangleShadow(iCanvas.Graphics, m_rail);

        // Clipping keeps the shadows beside the grip inside the rail.
        iCanvas.Graphics.SetClip(m_rail);
        GH_GraphicsUtil.Vertical_Shadow(iCanvas.Graphics, m_grip.X, m_rail.Y, m_rail.Bottom, 15, false);
        GH_GraphicsUtil.Vertical_Shadow(iCanvas.Graphics, m_grip.Right, m_rail.Y, m_rail.Bottom, 15, true);
        iCanvas.Graphics.ResetClip();

        iCanvas.Graphics.FillRectangle(Brushes.White, m_grip);
        iCanvas.Graphics.DrawRectangle(Pens.Black, m_grip);

        // The label shows two decimals, so 0.347 displays as 0.35.
        string output = string.Format("{0:0.00}", m_owner.Parameter);
        StringFormat s_format = new StringFormat(StringFormatFlags.NoWrap);
        s_format.Trimming = StringTrimming.EllipsisCharacter;
        s_format.Alignment = StringAlignment.Center;
        s_format.LineAlignment = StringAlignment.Center;
        // Centered in the 30 px grip with no wrapping; text too wide ends in an ellipsis.
        iCanvas.Graphics.DrawString(output, GH_FontServer.Standard, Brushes.Black, m_grip, s_format);
        s_format.Dispose();

        iCanvas.Graphics.DrawRectangle(Pens.Black, m_rail);

        #endregion

      }
    }
  }

  public class Component_CurvePointAt : GH_Param<GH_Point>, IGH_StateAwareObject
  {
    /// <summary>
    /// Fraction of arc length, 0.5 by default. The slider keeps it in [0, 1], but LoadState and
    /// Read store whatever value they get.
    /// </summary>
    private double m_param = 0.5;

    public Component_CurvePointAt() : base(new GH_InstanceDescription("Point On Curve", "CurvePoint", "Evaluates a curve at a specific location", "Curve", "Analysis"), false) { }

    public override void CreateAttributes() { m_attributes = new Attributes_CurvePointAt(this); }

    public double Parameter
    {
      get { return m_param; }
      set { m_param = value; }
    }

    // Overrides
    public override bool IsPreviewCapable { get { return true; } }
    public override bool IsBakeCapable { get { return true; } }
    public override bool IconCapableUI { get { return false; } }

    protected override System.Drawing.Bitmap Internal_Icon_24x24 { get { return Properties.Resources.Custom_24x24_CurvePointAt; } }
    public override Guid ComponentGuid { get { return new Guid("{7F6A9D34-0470-4bb7-AADD-07496BCBE572}"); } }

    /// <summary>
    /// Each preset handler sets Parameter and expires the solution, the same as a drag.
    /// </summary>
    public override void Menu_AppendDerivedItems(ToolStripDropDown iMenu)
    {
      Menu_AppendGenericMenuItem(iMenu, "0.0  (start)", Menu_00Clicked);
      Menu_AppendGenericMenuItem(iMenu, "1/4  (quarter)", Menu_025Clicked);
      Menu_AppendGenericMenuItem(iMenu, "1/3  (third)", Menu_13Clicked);
      Menu_AppendGenericMenuItem(iMenu, "1/2  (mid)", Menu_05Clicked);
      Menu_AppendGenericMenuItem(iMenu, "2/3  (two thirds)", Menu_23Clicked);
      Menu_AppendGenericMenuItem(iMenu, "3/4  (three quarters)", Menu_075Clicked);
      Menu_AppendGenericMenuItem(iMenu, "1.0  (end)", Menu_10Clicked);
    }

    private void Menu_00Clicked(object sender, EventArgs e) { Parameter = 0.0; ExpireSolution(true); }
    private void Menu_025Clicked(object sender, EventArgs e) { Parameter = 0.25; ExpireSolution(true); }
    private void Menu_13Clicked(object sender, EventArgs e) { Parameter = 1.0 / 3.0; ExpireSolution(true); }
    private void Menu_05Clicked(object sender, EventArgs e) { Parameter = 0.5; ExpireSolution(true); }
    private void Menu_23Clicked(object sender, EventArgs e) { Parameter = 2.0 / 3.0; ExpireSolution(true); }
    private void Menu_075Clicked(object sender, EventArgs e) { Parameter = 0.75; ExpireSolution(true); }
    private void Menu_10Clicked(object sender, EventArgs e) { Parameter = 1.0; ExpireSolution(true); }

    // overides
    public override GH_ParamKind Kind { get { return GH_ParamKind.input; } }

    /// <summary>
    /// Output is empty when there are no sources. Sources in Blank or Failed phase are skipped.
    /// Empty branches are kept as empty paths, and null items stay null so the output lines up with
    /// the input. Items that fail to cast or evaluate add an error and are dropped, so that branch
    /// comes out shorter.
    /// </summary>
    protected override void CollectVolatileData_FromSources()
    {
      this.VolatileData.Clear();
      if (this.SourceCount == 0) return;

      // One wrapper is reused for every item through CastFrom.
      GH_Curve crv = new GH_Curve();

      foreach (IGH_Param src in m_Sources)
      {
        // Makes sure each source has its data before its tree is read.
        src.CollectData();

        if ((src.Phase != GH_SolutionPhase.Blank) && (src.Phase != GH_SolutionPhase.Failed))
        {
          for (int i = 0; i < src.VolatileData.PathCount; i++)
          {
            GH_Path path = src.VolatileData.get_Path(i);
            System.Collections.IList res = src.VolatileData.get_Branch(i);

            if (res.Count == 0) { m_VolatileData.EnsurePath(path); continue; }

            foreach (IGH_Goo raw in res)
            {
              if (raw == null) { m_VolatileData.Append(null, path); continue; }

              if (crv.CastFrom(raw) == true)
              {
                double t = 0.0;
                // Finds the curve parameter t at the given fraction of the total length, e.g. 0.5
                // gives the t at half the length, and PointAt(t) turns it into a point.
                bool rc = crv.Curve.GetNormalizedArcLengthPoint(this.Parameter, ref t);
                if (rc == true)
                {
                  m_VolatileData.Append(new GH_Point(crv.Curve.PointAt(t)), path);
                }
                else
                  AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Curve could not be evaluated");
              }
              else
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, string.Format("Data conversion failed from {0} to curve", raw.TypeName));
            }
          }
        }
      }

      m_VolatileData.TrimExcess();
    }

    /// <summary>
    /// Only non-null, valid points go into the preview bucket.
    /// </summary>
    public override void BakePreview(GH_Conduit iConduit)
    {
      if (m_VolatileData.IsEmpty) return;

      List<RMA.OpenNURBS.On3dPoint> points = new List<RMA.OpenNURBS.On3dPoint>(m_VolatileData.DataCount);
      foreach (GH_Point p in m_VolatileData)
      {
        if (p != null && p.IsValid == true) points.Add(new RMA.OpenNURBS.On3dPoint(p.Point));
      }

      GH_PointBucket bucket = new GH_PointBucket(this, points);
      iConduit.AddBucket(bucket);
    }

    public void LoadState(string state)
    {
      try
      {
        double param = m_param;
        // On a failed parse m_param keeps its old value; the throw is caught just below and
        // becomes a runtime error.
        if (double.TryParse(state, out param)) m_param = param;
        else
          throw new System.Exception("Cannot parse number: " + state);
      }
      catch (Exception ex)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "State failed to deserialize: " + ex.Message);
        return;
      }
    }

    public string SaveState()
    {
      // The round-trip format "R" gives text that parses back to the same double.
      return m_param.ToString("R");
    }

    public override bool Write(GH_IWriter writer)
    {
      // Stored under the key "parameter", which Read must use as well.
      writer.SetDouble("parameter", m_param);
      return base.Write(writer);
    }

    public override bool Read(GH_IReader reader)
    {
      m_param = reader.GetDouble("parameter");
      return base.Read(reader);
    }
  }
}
