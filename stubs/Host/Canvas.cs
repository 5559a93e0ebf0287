// Stand-in for the node-editor host: the canvas (a Windows Forms control that shows one object,
// draws it through its attributes and hands it mouse events and its right-click menu), the
// attributes bases and the drawing helpers. A plain stand-in, no editor is rebuilt.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;

namespace Grasshopper.Kernel
{
  public static class GH_Convert
  {
    public static Point ToPoint(PointF p) { return new Point((int)Math.Round(p.X), (int)Math.Round(p.Y)); }
    public static Rectangle ToRectangle(RectangleF r) { return new Rectangle((int)Math.Round(r.X), (int)Math.Round(r.Y), (int)Math.Round(r.Width), (int)Math.Round(r.Height)); }
  }
}

namespace Grasshopper.Kernel.Attributes
{
  /// <summary>Layout, drawing and mouse handling of one object on the canvas.</summary>
  public class GH_Attributes<T> : IGH_Attributes where T : IGH_ActiveObject
  {
    protected T m_owner;
    protected PointF m_pivot;
    protected RectangleF m_boundingbox = new RectangleF(0, 0, 100, 20);
    protected RectangleF m_contentbox;

    public GH_Attributes(T owner) { m_owner = owner; }

    public T Owner { get { return m_owner; } }
    public bool Selected { get; set; }
    public RectangleF Bounds { get { return m_boundingbox; } set { m_boundingbox = value; } }
    public RectangleF BoundingBox { get { return m_boundingbox; } }
    public PointF Pivot { get { return m_pivot; } set { m_pivot = value; } }
    public PointF InputGrip { get { return new PointF(m_boundingbox.Left, m_boundingbox.Top + 0.5f * m_boundingbox.Height); } }
    public PointF OutputGrip { get { return new PointF(m_boundingbox.Right, m_boundingbox.Top + 0.5f * m_boundingbox.Height); } }

    public void ExpireLayout() { ExpireLayout_Internal(); }
    public void PerformLayout() { Layout_Internal(); }
    protected virtual void ExpireLayout_Internal() { }
    protected virtual void Layout_Internal() { }

    /// <summary>Lays the object out again and draws one channel of it.</summary>
    public void RenderToCanvas(GH_Canvas canvas, GH_CanvasChannel channel)
    {
      ExpireLayout();
      PerformLayout();
      Render_CreateUIObjects(canvas);
      Render_Internal(canvas, channel);
    }
    protected virtual void Render_CreateUIObjects(GH_Canvas canvas) { }
    protected virtual void Render_Internal(GH_Canvas canvas, GH_CanvasChannel channel) { }

    /// <summary>Draws a wire into the input grip from the left edge for every source.</summary>
    protected void RenderConnections(GH_Painter painter, List<IGH_Param> sources)
    {
      for (int i = 0; i < sources.Count; i++)
        painter.DrawWire(new PointF(0, InputGrip.Y + 6 * (i - 0.5f * (sources.Count - 1))), InputGrip);
    }

    public virtual GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e) { return GH_ObjectResponse.Ignore; }
    public virtual GH_ObjectResponse RespondToMouseMove(GH_Canvas sender, GH_CanvasMouseEvent e) { return GH_ObjectResponse.Ignore; }
    public virtual GH_ObjectResponse RespondToMouseUp(GH_Canvas sender, GH_CanvasMouseEvent e) { return GH_ObjectResponse.Ignore; }
  }

  /// <summary>Attributes whose width the user may drag; the stand-in keeps the declared borders and minimum only.</summary>
  public class GH_ResizableAttributes<T> : GH_Attributes<T> where T : IGH_ActiveObject
  {
    public GH_ResizableAttributes(T owner) : base(owner) { }
    protected virtual Padding SizingBorders { get { return new Padding(0); } }
    protected virtual Size MinimumSize { get { return new Size(50, 20); } }
  }
}

namespace Grasshopper.GUI
{
  public class GH_CanvasMouseEvent
  {
    public readonly MouseButtons Button;
    public readonly PointF CanvasLocation;
    public GH_CanvasMouseEvent(MouseButtons button, PointF location) { Button = button; CanvasLocation = location; }
    public float CanvasX { get { return CanvasLocation.X; } }
  }

  public static class GH_FontServer
  {
    public static readonly Font Standard = new Font(FontFamily.GenericSansSerif, 7.0f);
  }

  public static class GH_GraphicsUtil
  {
    /// <summary>A soft dark edge just inside the rectangle.</summary>
    public static void RectangleShadow(Graphics g, Rectangle r)
    {
      using (Pen p = new Pen(Color.FromArgb(60, Color.Black), 2.0f)) g.DrawRectangle(p, r.X + 1, r.Y + 1, r.Width - 2, r.Height - 2);
    }

    /// <summary>A shadow of the given width beside the vertical line at x, on its right or left side.</summary>
    public static void Vertical_Shadow(Graphics g, int x, int y0, int y1, int width, bool right)
    {
      if (width <= 0 || y1 <= y0) return;
      Rectangle r = right ? new Rectangle(x, y0, width, y1 - y0) : new Rectangle(x - width, y0, width, y1 - y0);
      using (LinearGradientBrush b = new LinearGradientBrush(r, Color.FromArgb(right ? 80 : 0, Color.Black), Color.FromArgb(right ? 0 : 80, Color.Black), LinearGradientMode.Horizontal))
        g.FillRectangle(b, r);
    }
  }
}

namespace Grasshopper.GUI.Canvas
{
  public enum GH_ObjectResponse { Ignore, Capture, Release, Handled }
  public enum GH_CanvasChannel { Wires, Objects }
  public enum GH_Palette { Normal, Hidden, Locked }

  public static class GH_Palettes
  {
    public static GH_Palette DefaultPalette(IGH_ActiveObject obj) { return GH_Palette.Normal; }
  }

  public class GH_Painter
  {
    readonly Graphics m_g;
    public GH_Painter(Graphics g) { m_g = g; }
    public void DrawWire(PointF a, PointF b)
    {
      using (Pen p = new Pen(Color.Black, 1.5f)) m_g.DrawBezier(p, a, new PointF(0.5f * (a.X + b.X), a.Y), new PointF(0.5f * (a.X + b.X), b.Y), b);
    }
  }

  /// <summary>The rounded box of an object with its input and output grips.</summary>
  public class GH_Capsule
  {
    readonly RectangleF m_box;
    readonly GH_Palette m_palette;
    readonly List<float> m_in = new List<float>(), m_out = new List<float>();
    public GH_Capsule(RectangleF box, GH_Palette palette) { m_box = box; m_palette = palette; }
    public void AddInputGrip(float y) { m_in.Add(y); }
    public void AddOutputGrip(float y) { m_out.Add(y); }
    public void Render(Graphics g, bool selected, bool locked, bool hidden)
    {
      Color fill = locked ? Color.Gainsboro : selected ? Color.FromArgb(150, 220, 100) : Color.FromArgb(200, 200, 200);
      using (GraphicsPath path = new GraphicsPath())
      {
        float r = 6f;
        path.AddArc(m_box.Left, m_box.Top, 2 * r, 2 * r, 180, 90);
        path.AddArc(m_box.Right - 2 * r, m_box.Top, 2 * r, 2 * r, 270, 90);
        path.AddArc(m_box.Right - 2 * r, m_box.Bottom - 2 * r, 2 * r, 2 * r, 0, 90);
        path.AddArc(m_box.Left, m_box.Bottom - 2 * r, 2 * r, 2 * r, 90, 90);
        path.CloseFigure();
        using (SolidBrush b = new SolidBrush(fill)) g.FillPath(b, path);
        using (Pen p = new Pen(hidden ? Color.DimGray : Color.Black)) g.DrawPath(p, path);
      }
      foreach (float y in m_in) g.FillEllipse(Brushes.White, m_box.Left - 4, y - 4, 8, 8);
      foreach (float y in m_out) g.FillEllipse(Brushes.White, m_box.Right - 4, y - 4, 8, 8);
    }
  }

  /// <summary>
  /// A Windows Forms control that shows one object at its attributes' place, draws it channel by
  /// channel, forwards mouse events to the attributes and opens the object's menu on a right click.
  /// </summary>
  public class GH_Canvas : Control
  {
    IGH_ActiveObject m_obj;
    IGH_Attributes m_attr;
    public Graphics Graphics { get; private set; }
    public GH_Painter Painter { get; private set; }
    public ContextMenuStrip LastMenu { get; private set; }

    public GH_Canvas() { DoubleBuffered = true; BackColor = Color.FromArgb(212, 208, 200); }

    public void Show(IGH_ActiveObject obj)
    {
      m_obj = obj;
      m_attr = obj.Attributes;
      m_attr.Pivot = new PointF(20, 20);
      m_attr.Bounds = new RectangleF(20, 20, m_attr.Bounds.Width, m_attr.Bounds.Height);
      m_attr.ExpireLayout(); m_attr.PerformLayout();
      Invalidate();
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      if (m_obj == null) return;
      Graphics = e.Graphics; Painter = new GH_Painter(e.Graphics);
      e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
      m_attr.RenderToCanvas(this, GH_CanvasChannel.Wires);
      m_attr.RenderToCanvas(this, GH_CanvasChannel.Objects);
      Graphics = null;
    }

    /// <summary>Paints the canvas into a bitmap (what the window shows).</summary>
    public Bitmap Snapshot()
    {
      Bitmap bmp = new Bitmap(Math.Max(1, Width), Math.Max(1, Height));
      using (Graphics g = Graphics.FromImage(bmp))
      {
        g.Clear(BackColor);
        OnPaint(new PaintEventArgs(g, new Rectangle(0, 0, bmp.Width, bmp.Height)));
      }
      return bmp;
    }

    GH_CanvasMouseEvent Ev(MouseEventArgs e) { return new GH_CanvasMouseEvent(e.Button, new PointF(e.X, e.Y)); }

    /// <summary>With one object shown, every mouse event goes to it, captured or not; any answer repaints.</summary>
    void Respond(GH_ObjectResponse r) { if (r != GH_ObjectResponse.Ignore) Invalidate(); }

    public void MouseDownAt(MouseButtons button, float x, float y)
    {
      if (m_obj == null) return;
      GH_CanvasMouseEvent e = new GH_CanvasMouseEvent(button, new PointF(x, y));
      if (button == MouseButtons.Right && m_attr.Bounds.Contains(e.CanvasLocation)) { ShowMenu(x, y); return; }
      Respond(m_attr.RespondToMouseDown(this, e));
    }
    public void MouseMoveTo(MouseButtons button, float x, float y)
    {
      if (m_obj == null) return;
      Respond(m_attr.RespondToMouseMove(this, new GH_CanvasMouseEvent(button, new PointF(x, y))));
    }
    public void MouseUpAt(MouseButtons button, float x, float y)
    {
      if (m_obj == null) return;
      Respond(m_attr.RespondToMouseUp(this, new GH_CanvasMouseEvent(button, new PointF(x, y))));
    }

    protected override void OnMouseDown(MouseEventArgs e) { base.OnMouseDown(e); MouseDownAt(e.Button, e.X, e.Y); }
    protected override void OnMouseMove(MouseEventArgs e) { base.OnMouseMove(e); MouseMoveTo(e.Button, e.X, e.Y); }
    protected override void OnMouseUp(MouseEventArgs e) { base.OnMouseUp(e); MouseUpAt(e.Button, e.X, e.Y); }

    /// <summary>Builds the object's right-click menu (shown when the control is on screen).</summary>
    public ContextMenuStrip ShowMenu(float x, float y)
    {
      ContextMenuStrip menu = new ContextMenuStrip();
      GH_ActiveObject o = m_obj as GH_ActiveObject;
      if (o != null) o.AppendMenuItems(menu);
      LastMenu = menu;
      if (IsHandleCreated && Visible) menu.Show(this, new Point((int)x, (int)y));
      return menu;
    }
  }
}
