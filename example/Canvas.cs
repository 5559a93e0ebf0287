// The host's canvas for the example: shows one object of a definition on the canvas stand-in.
//   Example canvas FILE ID [--drag DX] [--menu N] [--shot FILE.png] [--save OUT] ...
// solves FILE, opens a window with the canvas showing object ID, runs the actions in order (each
// re-solve prints the outputs) and closes the window.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;

namespace Example
{
  public static class CanvasCommand
  {
    public static int Show(string[] args)
    {
      if (args.Length < 3) { Console.Error.WriteLine("usage: Example canvas FILE ID [--drag DX] [--menu N] [--shot FILE.png] [--save OUT]"); return 2; }
      List<Definition> defs = Program.Run(File.ReadAllLines(args[1]), Console.Out, null);
      Definition d = defs.FirstOrDefault(x => x.Id == args[2] && x.Object != null);
      if (d == null) { Console.Error.WriteLine("no object " + args[2]); return 2; }
      GH_Component c = d.Object as GH_Component;
      List<IGH_Param> outs = c != null ? c.Params.Output : new List<IGH_Param> { (IGH_Param)d.Object };
      // The host solves again when the object expires its solution (a drag, a menu preset).
      d.Object.SolutionExpired += delegate
      {
        if (c != null) c.ComputeData(); else { outs[0].ClearData(); outs[0].CollectData(); }
        Program.Messages(d, Console.Out);
        Program.PrintOutputs(d.Id, outs, Console.Out);
        Program.Preview(d, Console.Out);
      };

      Form form;
      try { form = new Form { Text = d.Id + " - " + d.Object.Name, ClientSize = new Size(200, 60) }; }
      catch (TypeInitializationException) { Console.Error.WriteLine("no display: run it under xvfb-run -a"); return 1; }
      using (form)
      {
        GH_Canvas canvas = new GH_Canvas { Dock = DockStyle.Fill };
        form.Controls.Add(canvas);
        form.Show();
        canvas.Show(d.Object);
        Application.DoEvents();
        for (int i = 3; i + 1 < args.Length; i += 2)
        {
          string a = args[i], v = args[i + 1];
          Console.WriteLine("> " + a + " " + v);
          if (a == "--drag")
          {
            // A left press on the grip's centre, one move by DX pixels and a release.
            FieldInfo f = d.Object.Attributes.GetType().GetField("m_grip", BindingFlags.NonPublic | BindingFlags.Instance);
            RectangleF r = f != null ? (Rectangle)f.GetValue(d.Object.Attributes) : d.Object.Attributes.Bounds;
            float x = r.X + 0.5f * r.Width, y = r.Y + 0.5f * r.Height, dx = float.Parse(v);
            canvas.MouseDownAt(MouseButtons.Left, x, y);
            canvas.MouseMoveTo(MouseButtons.Left, x + dx, y);
            canvas.MouseUpAt(MouseButtons.Left, x + dx, y);
          }
          else if (a == "--menu")
          {
            PointF p = d.Object.Attributes.Pivot;
            canvas.MouseDownAt(MouseButtons.Right, p.X + 5, p.Y + 5);
            ContextMenuStrip menu = canvas.LastMenu;
            int n = int.Parse(v);
            if (menu == null || n < 0 || n >= menu.Items.Count) Console.WriteLine("no menu item " + v);
            else { Console.WriteLine("click '" + menu.Items[n].Text + "'"); menu.Items[n].PerformClick(); }
            if (menu != null) { menu.Close(); menu.Dispose(); }
          }
          else if (a == "--shot") { using (Bitmap b = canvas.Snapshot()) b.Save(v, ImageFormat.Png); Console.WriteLine("saved " + v); }
          else if (a == "--save") { File.WriteAllLines(v, defs.Where(x => x.Object != null).Select(Program.Save)); Console.WriteLine("saved " + v); }
          else Console.WriteLine("unknown action " + a);
          Application.DoEvents();
        }
        form.Close();
      }
      return 0;
    }
  }
}
