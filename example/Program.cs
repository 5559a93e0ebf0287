// The host's part: loads the plug-in's objects and solves a definition file (see README.md).
//   Example list                      prints every object of the plug-in
//   Example run FILE [--save OUT]     solves FILE, prints outputs, messages and previews
//   Example canvas FILE ID ...        shows one object on the canvas (see Canvas.cs)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using GH_IO.Serialization;
using Grasshopper.Display;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using RMA.OpenNURBS;

namespace Example
{
  /// <summary>
  /// One parsed line of a definition file. Inputs keep the text of each key=value token in file
  /// order. Object is set by Run only when the class name matches a plug-in type, and stays null
  /// otherwise; later steps use that null to skip the line.
  /// </summary>
  public class Definition
  {
    public string Id, ClassName, Archive;
    public List<KeyValuePair<string, string>> Inputs = new List<KeyValuePair<string, string>>();
    public GH_ActiveObject Object;
  }

  public static class Program
  {
    public static int Main(string[] args)
    {
      // With the invariant culture, outputs formatted through ToString print with '.' as the
      // decimal point on any machine.
      System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
      if (args.Length >= 1 && args[0] == "list") { List(Console.Out); return 0; }
      if (args.Length >= 1 && args[0] == "canvas") return CanvasCommand.Show(args);
      if (args.Length >= 2 && args[0] == "run")
      {
        string save = null;
        // When several --save options are given, the last one wins. A trailing --save with no
        // value is ignored, because the loop needs i + 1 inside args.
        for (int i = 2; i + 1 < args.Length; i++) if (args[i] == "--save") save = args[i + 1];
        Run(File.ReadAllLines(args[1]), Console.Out, save);
        return 0;
      }
      Console.Error.WriteLine("usage: Example list | Example run FILE [--save OUT]");
      return 2;
    }

    /// <summary>Every public, non-abstract component or parameter of the plug-in with a parameterless constructor.</summary>
    public static List<Type> ObjectTypes()
    {
      Assembly plugin = Assembly.Load("CurveComponents");
      // Types are sorted by ordinal name, so the list output and the name lookup in Run do not
      // depend on reflection order.
      return plugin.GetTypes()
        .Where(t => t.IsPublic || t.IsNestedPublic)
        .Where(t => !t.IsAbstract && typeof(GH_ActiveObject).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null)
        .OrderBy(t => t.Name, StringComparer.Ordinal).ToList();
    }

    public static void List(TextWriter o)
    {
      List<Type> types = ObjectTypes();
      o.WriteLine(types.Count + " objects");
      foreach (Type t in types)
      {
        // Each type is instantiated only to read its metadata and its default inputs and outputs.
        GH_ActiveObject obj = (GH_ActiveObject)Activator.CreateInstance(t);
        System.Drawing.Bitmap icon = obj.Icon_24x24;
        o.WriteLine(t.Name + ": \"" + obj.Name + "\" (" + obj.NickName + ") " + obj.Category + "/" + obj.SubCategory + " " + obj.Exposure +
                    " icon " + (icon == null ? "none" : icon.Width + "x" + icon.Height));
        GH_Component c = obj as GH_Component;
        // Anything that is not a GH_Component is cast to IGH_Param and listed as a parameter.
        if (c == null) { o.WriteLine("  parameter of " + ((IGH_Param)obj).TypeName); continue; }
        foreach (IGH_Param p in c.Params.Input) o.WriteLine("  in  " + Describe(p));
        foreach (IGH_Param p in c.Params.Output) o.WriteLine("  out " + Describe(p));
      }
    }

    static string Describe(IGH_Param p)
    {
      string s = p.NickName + " \"" + p.Name + "\" " + p.TypeName + " " + p.Access;
      if (p.Optional) s += " optional";
      if (p.Hidden) s += " hidden";
      // Defaults come from the parameter's persistent data, which is set when the object is
      // constructed.
      if (p.PersistentData.Count > 0) s += " default " + string.Join("; ", p.PersistentData.Select(Format));
      return s;
    }

    public static string Format(object o)
    {
      if (o == null) return "null";
      // Wrapping the value in its goo type gives the Grasshopper text form. When no wrapper
      // applies, the raw ToString is used instead.
      IGH_Goo g = GH_GooConvert.Wrap(o);
      return g == null ? o.ToString() : g.ToString();
    }

    /// <summary>
    /// For example, "c = Circle r=2 p=a.0 {k=v;state=s}" gives id "c", cls "Circle", rest " r=2
    /// p=a.0" and arch "k=v;state=s". The rest cannot hold '{', and the archive cannot hold '}'.
    /// </summary>
    static readonly Regex s_line = new Regex(@"^\s*(?<id>[A-Za-z_][A-Za-z0-9_]*)\s*=\s*(?<cls>[A-Za-z_][A-Za-z0-9_]*)(?<rest>[^{]*)(\{(?<arch>[^}]*)\})?\s*$");

    public static List<Definition> Parse(IEnumerable<string> lines, TextWriter o)
    {
      List<Definition> defs = new List<Definition>();
      int n = 0;
      foreach (string raw in lines)
      {
        n++;
        // Everything after the first '#' is dropped, so values cannot contain '#'. The counter n
        // also counts blank and comment lines, so each message names the real file line.
        string line = raw.Split('#')[0];
        if (line.Trim().Length == 0) continue;
        Match m = s_line.Match(line);
        if (!m.Success) { o.WriteLine("line " + n + ": cannot read '" + raw.Trim() + "'"); continue; }
        Definition d = new Definition { Id = m.Groups["id"].Value, ClassName = m.Groups["cls"].Value, Archive = m.Groups["arch"].Success ? m.Groups["arch"].Value : null };
        // Tokens are split on spaces and tabs, so a value cannot contain whitespace.
        foreach (string tok in m.Groups["rest"].Value.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
        {
          int eq = tok.IndexOf('=');
          // An eq of -1 means the token has no '='. An eq of 0 means the key is empty. Both cases
          // are reported and the token is skipped.
          if (eq <= 0) { o.WriteLine("line " + n + ": input '" + tok + "' has no value"); continue; }
          d.Inputs.Add(new KeyValuePair<string, string>(tok.Substring(0, eq), tok.Substring(eq + 1)));
        }
        defs.Add(d);
      }
      return defs;
    }

    /// <summary>Creates, wires and solves every object of the definition in order; prints what it gives.</summary>
    public static List<Definition> Run(IEnumerable<string> lines, TextWriter o, string save)
    {
      Dictionary<string, Type> types = ObjectTypes().ToDictionary(t => t.Name);
      List<Definition> defs = Parse(lines, o);
      Dictionary<string, Definition> byId = new Dictionary<string, Definition>();
      // byId is filled as the loop goes, so an input can only refer to ids on earlier lines. Those
      // sources have already been solved when they are read. A line that fails to wire keeps its
      // Object, so it is still previewed and saved, but it is not solved. A repeated id replaces
      // the earlier entry for the lines that follow.
      foreach (Definition d in defs)
      {
        Type t;
        if (!types.TryGetValue(d.ClassName, out t)) { o.WriteLine(d.Id + ": no object named " + d.ClassName); continue; }
        d.Object = (GH_ActiveObject)Activator.CreateInstance(t);
        byId[d.Id] = d;
        Load(d, o);
        if (!Wire(d, byId, o)) continue;
        Solve(d, o);
      }
      // Previews run only after every object has been solved.
      foreach (Definition d in defs.Where(x => x.Object != null)) Preview(d, o);
      if (save != null) File.WriteAllLines(save, defs.Where(x => x.Object != null).Select(Save));
      return defs;
    }

    /// <summary>
    /// For example, an archive of "a=1; b = x;state=s" puts "1" under a and "x" under b into the
    /// chunk, and passes "s" to LoadState. A key without '=' gets an empty value. The state is
    /// loaded after Read, and Read is skipped when the chunk has no items.
    /// </summary>
    static void Load(Definition d, TextWriter o)
    {
      if (d.Archive == null) return;
      GH_Chunk chunk = new GH_Chunk();
      string state = null;
      foreach (string kv in d.Archive.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
      {
        int eq = kv.IndexOf('=');
        string k = eq < 0 ? kv.Trim() : kv.Substring(0, eq).Trim(), v = eq < 0 ? "" : kv.Substring(eq + 1).Trim();
        if (k == "state") state = v; else chunk.Items[k] = v;
      }
      try { if (chunk.Items.Count > 0) d.Object.Read(chunk); }
      catch (Exception ex) { o.WriteLine(d.Id + " error: archive could not be read: " + ex.Message); }
      IGH_StateAwareObject s = d.Object as IGH_StateAwareObject;
      if (state != null && s != null) s.LoadState(state);
      Messages(d, o);
    }

    public static void Messages(Definition d, TextWriter o)
    {
      foreach (KeyValuePair<GH_RuntimeMessageLevel, string> m in d.Object.RuntimeMessages)
        o.WriteLine(d.Id + " " + m.Key.ToString().ToLowerInvariant() + ": " + m.Value);
    }

    static IGH_Param Output(GH_ActiveObject obj, string key)
    {
      List<IGH_Param> outs = obj is GH_Component ? ((GH_Component)obj).Params.Output : new List<IGH_Param> { (IGH_Param)obj };
      int i;
      // A numeric key is always taken as an index, never as a nickname. An index outside the
      // outputs gives null.
      if (int.TryParse(key, out i)) return i >= 0 && i < outs.Count ? outs[i] : null;
      return outs.FirstOrDefault(p => p.NickName == key);
    }

    /// <summary>
    /// For a component, each input's persistent data is replaced by its literal values plus a copy
    /// of the sources' current volatile data. That copy is a snapshot taken at wiring time. For a
    /// parameter, each reference becomes a live entry in its Sources. The method stops at the first
    /// bad input, leaving the inputs before it already set, and returns false so that Run skips
    /// Solve.
    /// </summary>
    static bool Wire(Definition d, Dictionary<string, Definition> byId, TextWriter o)
    {
      GH_Component c = d.Object as GH_Component;
      List<IGH_Param> ins = c != null ? c.Params.Input : new List<IGH_Param> { (IGH_Param)d.Object };
      foreach (KeyValuePair<string, string> kv in d.Inputs)
      {
        int i;
        IGH_Param p = int.TryParse(kv.Key, out i) ? (i >= 0 && i < ins.Count ? ins[i] : null) : ins.FirstOrDefault(x => x.NickName == kv.Key);
        if (p == null) { o.WriteLine(d.Id + ": no input named " + kv.Key); return false; }
        List<object> items = new List<object>();
        foreach (string item in kv.Value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
        {
          // An item counts as a reference only when its id is already known. For example, "a.Out"
          // with a known a is a reference, but "x.5" with an unknown x falls through to Value,
          // fails to parse and is reported. "1.5" never matches, because an id must start with a
          // letter or '_'.
          Match m = Regex.Match(item, @"^(?<id>[A-Za-z_][A-Za-z0-9_]*)\.(?<out>[A-Za-z0-9_]+)$");
          if (m.Success && byId.ContainsKey(m.Groups["id"].Value))
          {
            IGH_Param src = Output(byId[m.Groups["id"].Value].Object, m.Groups["out"].Value);
            if (src == null) { o.WriteLine(d.Id + ": no output " + item); return false; }
            if (c == null) p.Sources.Add(src);
            else items.AddRange(SourceItems(src));
            continue;
          }
          object v = Value(item);
          if (v == null) { o.WriteLine(d.Id + ": cannot read value '" + item + "' of " + kv.Key); return false; }
          items.Add(v);
        }
        if (c != null) { p.PersistentData.Clear(); p.PersistentData.AddRange(items); }
      }
      return true;
    }

    /// <summary>
    /// All branches are flattened into one list, so the source's tree structure is lost.
    /// </summary>
    static IEnumerable<object> SourceItems(IGH_Param src) { return src.VolatileData.AllData().Cast<object>(); }

    static double Num(string s) { return double.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture); }
    static On3dPoint Pt(string s)
    {
      string[] c = s.Split(',');
      if (c.Length != 3) throw new FormatException(s);
      return new On3dPoint(Num(c[0]), Num(c[1]), Num(c[2]));
    }

    /// <summary>One literal item of a definition file, or null when it cannot be read.</summary>
    public static object Value(string s)
    {
      try
      {
        if (s == "true") return true;
        if (s == "false") return false;
        int i;
        // The regex stops "+3" or "1e3" from becoming an int, so those become doubles. A whole
        // number too large for int fails TryParse and also ends up as a double.
        if (Regex.IsMatch(s, @"^-?\d+$") && int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) return i;
        if (s.StartsWith("box:"))
        {
          string[] q = s.Substring(4).Split('/');
          return OnBrep.Box(Pt(q[0]), Pt(q[1]));
        }
        if (s.StartsWith("srf:"))
        {
          string[] q = s.Substring(4).Split('/');
          OnPlane pl = new OnPlane(Pt(q[0]), Vec(Pt(q[1])), Vec(Pt(q[2])));
          return new OnBrep(new OnPlaneSurface(pl, new OnInterval(0, Num(q[3])), new OnInterval(0, Num(q[4]))));
        }
        // The order of these checks decides the type. "0/5" gives an interval, "0,0,0/1,0,0" gives
        // a line, "o/x/y" with three points gives a plane, "1,2,3" gives a point and "2.5" gives a
        // number. Any exception, such as a missing part, makes the method return null.
        string[] parts = s.Split('/');
        if (parts.Length == 2 && !parts[0].Contains(",")) return new OnInterval(Num(parts[0]), Num(parts[1]));
        if (parts.Length == 2) return new OnLine(Pt(parts[0]), Pt(parts[1]));
        if (parts.Length == 3) return new OnPlane(Pt(parts[0]), Vec(Pt(parts[1])), Vec(Pt(parts[2])));
        if (s.Contains(",")) return Pt(s);
        return Num(s);
      }
      catch (Exception) { return null; }
    }

    static On3dVector Vec(On3dPoint p) { return new On3dVector(p.x, p.y, p.z); }

    static void Solve(Definition d, TextWriter o)
    {
      GH_Component c = d.Object as GH_Component;
      List<IGH_Param> outs;
      bool solved = true;
      // A parameter's old data is cleared before it collects again from its Sources, so repeated
      // solves do not pile up items.
      if (c != null) { solved = c.ComputeData(); outs = c.Params.Output; }
      else
      {
        IGH_Param p = (IGH_Param)d.Object;
        p.ClearData();
        p.CollectData();
        outs = new List<IGH_Param> { p };
      }
      Messages(d, o);
      // Messages are printed even when ComputeData reports the object as not solved.
      if (!solved) { o.WriteLine(d.Id + ": not solved"); return; }
      PrintOutputs(d.Id, outs, o);
    }

    public static void PrintOutputs(string id, List<IGH_Param> outs, TextWriter o)
    {
      foreach (IGH_Param p in outs)
      {
        List<string> items = new List<string>();
        // Branches are read by index, so the items of all paths print in path order on one line.
        // No items at all prints "(empty)".
        for (int b = 0; b < p.VolatileData.PathCount; b++)
          foreach (object x in p.VolatileData.get_Branch(b)) items.Add(Format(x));
        o.WriteLine(id + "." + p.NickName + " = " + (items.Count == 0 ? "(empty)" : string.Join("; ", items)));
      }
    }

    public static void Preview(Definition d, TextWriter o)
    {
      // A fresh conduit is used for each call, so only this object's drawing is listed.
      GH_Conduit conduit = new GH_Conduit();
      d.Object.BakePreview(conduit);
      conduit.Redraw();
      foreach (string s in conduit.Drawn) o.WriteLine(d.Id + " preview: " + s);
    }

    /// <summary>
    /// The line is written in the form Parse reads. For example, "a = Cls x=1 {k=v;state=s}" holds
    /// the input texts as given, the items from Write, and the state last, which is where Load
    /// expects to find it.
    /// </summary>
    public static string Save(Definition d)
    {
      StringBuilder sb = new StringBuilder(d.Id + " = " + d.ClassName);
      foreach (KeyValuePair<string, string> kv in d.Inputs) sb.Append(" " + kv.Key + "=" + kv.Value);
      GH_Chunk chunk = new GH_Chunk();
      d.Object.Write(chunk);
      List<string> arch = chunk.Items.Select(kv => kv.Key + "=" + kv.Value).ToList();
      IGH_StateAwareObject s = d.Object as IGH_StateAwareObject;
      if (s != null) arch.Add("state=" + s.SaveState());
      if (arch.Count > 0) sb.Append(" {" + string.Join(";", arch) + "}");
      return sb.ToString();
    }
  }
}
