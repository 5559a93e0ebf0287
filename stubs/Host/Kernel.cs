// Stand-in for the node-editor host: the object, component and parameter bases, the parameter
// managers, data access and the solving rules (see README.md). A plain stand-in that lets
// the plug-in's objects run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GH_IO.Serialization;
using Grasshopper.Display;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using RMA.OpenNURBS;

namespace Grasshopper.Kernel
{
  public enum GH_RuntimeMessageLevel { Remark, Warning, Error }
  public enum GH_Exposure { primary, secondary, tertiary, hidden }
  public enum GH_ParamAccess { item, list }
  public enum GH_ParamKind { input, output, floating }
  public enum GH_SolutionPhase { Blank, Collected, Computed, Failed }

  public class GH_InstanceDescription
  {
    public string Name, NickName, Description, Category, SubCategory;
    public GH_InstanceDescription(string name, string nickname, string description, string category, string subcategory)
    {
      Name = name; NickName = nickname; Description = description; Category = category; SubCategory = subcategory;
    }
  }

  public interface IGH_StateAwareObject
  {
    void LoadState(string state);
    string SaveState();
  }

  public interface IGH_Attributes
  {
    bool Selected { get; set; }
    RectangleF Bounds { get; set; }
    PointF Pivot { get; set; }
    void ExpireLayout();
    void PerformLayout();
    void RenderToCanvas(Grasshopper.GUI.Canvas.GH_Canvas canvas, Grasshopper.GUI.Canvas.GH_CanvasChannel channel);
    Grasshopper.GUI.Canvas.GH_ObjectResponse RespondToMouseDown(Grasshopper.GUI.Canvas.GH_Canvas sender, Grasshopper.GUI.GH_CanvasMouseEvent e);
    Grasshopper.GUI.Canvas.GH_ObjectResponse RespondToMouseMove(Grasshopper.GUI.Canvas.GH_Canvas sender, Grasshopper.GUI.GH_CanvasMouseEvent e);
    Grasshopper.GUI.Canvas.GH_ObjectResponse RespondToMouseUp(Grasshopper.GUI.Canvas.GH_Canvas sender, Grasshopper.GUI.GH_CanvasMouseEvent e);
  }

  public interface IGH_ActiveObject
  {
    string Name { get; }
    string NickName { get; }
    Guid ComponentGuid { get; }
    IGH_Attributes Attributes { get; }
    List<KeyValuePair<GH_RuntimeMessageLevel, string>> RuntimeMessages { get; }
    void AddRuntimeMessage(GH_RuntimeMessageLevel level, string text);
    void ExpireSolution(bool recompute);
    void BakePreview(GH_Conduit conduit);
    bool Write(GH_IWriter writer);
    bool Read(GH_IReader reader);
  }

  /// <summary>What components and parameters share: description, messages, archive, menu, preview.</summary>
  public abstract class GH_ActiveObject : IGH_ActiveObject
  {
    readonly GH_InstanceDescription m_desc;
    protected IGH_Attributes m_attributes;
    readonly List<KeyValuePair<GH_RuntimeMessageLevel, string>> m_messages = new List<KeyValuePair<GH_RuntimeMessageLevel, string>>();

    protected GH_ActiveObject(GH_InstanceDescription desc) { m_desc = desc; }

    public string Name { get { return m_desc.Name; } }
    public string NickName { get { return m_desc.NickName; } }
    public string Description { get { return m_desc.Description; } }
    public string Category { get { return m_desc.Category; } }
    public string SubCategory { get { return m_desc.SubCategory; } }
    public virtual GH_Exposure Exposure { get { return GH_Exposure.primary; } }
    public abstract Guid ComponentGuid { get; }
    protected virtual Bitmap Internal_Icon_24x24 { get { return null; } }
    public Bitmap Icon_24x24 { get { return Internal_Icon_24x24; } }
    protected virtual string HelpDescription { get { return Description; } }
    public bool Locked { get; set; }
    public virtual bool IsPreviewCapable { get { return true; } }
    public virtual bool IsBakeCapable { get { return true; } }
    public virtual bool IconCapableUI { get { return true; } }

    public virtual void CreateAttributes() { m_attributes = new Grasshopper.Kernel.Attributes.GH_Attributes<IGH_ActiveObject>(this); }
    public IGH_Attributes Attributes { get { if (m_attributes == null) CreateAttributes(); return m_attributes; } }

    public List<KeyValuePair<GH_RuntimeMessageLevel, string>> RuntimeMessages { get { return m_messages; } }
    public void AddRuntimeMessage(GH_RuntimeMessageLevel level, string text) { m_messages.Add(new KeyValuePair<GH_RuntimeMessageLevel, string>(level, text)); }
    public void ClearRuntimeMessages() { m_messages.Clear(); }

    /// <summary>Raised by ExpireSolution(true): the host solves the document again.</summary>
    public event EventHandler SolutionExpired;
    public void ExpireSolution(bool recompute)
    {
      if (recompute && SolutionExpired != null) SolutionExpired(this, EventArgs.Empty);
    }

    /// <summary>The host would record an undo point here; the stand-in keeps no undo history.</summary>
    public void TriggerAutoSave() { }

    /// <summary>
    /// This is a fixed 0.01 here, whereas the host returns the absolute tolerance of the open Rhino
    /// document.
    /// </summary>
    public static double DocumentTolerance() { return 0.01; }
    /// <summary>
    /// This is a fixed one degree here, whereas the host returns the angle tolerance of the open
    /// Rhino document.
    /// </summary>
    public static double DocumentAngleTolerance() { return Math.PI / 180.0; }

    public virtual void BakePreview(GH_Conduit conduit) { }

    /// <summary>
    /// The base Write and Read here store and restore nothing and report success. The host's base
    /// classes archive the object's own fields, such as its instance id, name and nickname.
    /// </summary>
    public virtual bool Write(GH_IWriter writer) { return true; }
    public virtual bool Read(GH_IReader reader) { return true; }

    /// <summary>Fills the object's right-click menu.</summary>
    public void AppendMenuItems(ToolStripDropDown menu) { Menu_AppendDerivedItems(menu); }
    public virtual void Menu_AppendDerivedItems(ToolStripDropDown menu) { }
    public static ToolStripMenuItem Menu_AppendGenericMenuItem(ToolStripDropDown menu, string text, EventHandler click)
    {
      ToolStripMenuItem item = new ToolStripMenuItem(text, null, click);
      menu.Items.Add(item);
      return item;
    }
  }

  public interface IGH_Param : IGH_ActiveObject
  {
    string Description { get; }
    GH_ParamAccess Access { get; set; }
    bool Optional { get; set; }
    bool Hidden { get; set; }
    GH_ParamKind Kind { get; }
    string TypeName { get; }
    List<IGH_Param> Sources { get; }
    int SourceCount { get; }
    IGH_Structure VolatileData { get; }
    GH_SolutionPhase Phase { get; set; }
    /// <summary>Data the user set (or the registered default), used when nothing is wired in.</summary>
    List<object> PersistentData { get; }
    void CollectData();
    void ClearData();
  }

  /// <summary>A parameter holding a tree of T; as an input it collects from its sources, else its persistent data.</summary>
  public class GH_Param<T> : GH_ActiveObject, IGH_Param where T : class, IGH_Goo
  {
    protected GH_Structure<T> m_VolatileData = new GH_Structure<T>();
    protected List<IGH_Param> m_Sources = new List<IGH_Param>();
    readonly List<object> m_persistent = new List<object>();

    public GH_Param(GH_InstanceDescription desc, bool list) : base(desc) { Access = list ? GH_ParamAccess.list : GH_ParamAccess.item; }
    public GH_Param(string name, string nickname, string description, GH_ParamAccess access)
      : base(new GH_InstanceDescription(name, nickname, description, "Params", "Primitive")) { Access = access; }

    public override Guid ComponentGuid { get { return Guid.Empty; } }
    public GH_ParamAccess Access { get; set; }
    public bool Optional { get; set; }
    public bool Hidden { get; set; }
    public virtual GH_ParamKind Kind { get { return GH_ParamKind.floating; } }
    public string TypeName { get { return typeof(T).Name.Substring(3); } }
    public List<IGH_Param> Sources { get { return m_Sources; } }
    public int SourceCount { get { return m_Sources.Count; } }
    public IGH_Structure VolatileData { get { return m_VolatileData; } }
    public GH_SolutionPhase Phase { get; set; }
    public List<object> PersistentData { get { return m_persistent; } }

    public void ClearData() { m_VolatileData.Clear(); Phase = GH_SolutionPhase.Blank; ClearRuntimeMessages(); }

    public void CollectData()
    {
      if (Phase != GH_SolutionPhase.Blank) return;
      if (SourceCount > 0) CollectVolatileData_FromSources();
      else
      {
        m_VolatileData.Clear();
        GH_Path path = new GH_Path(0);
        foreach (object o in m_persistent) AppendConverted(o, path);
      }
      Phase = GH_SolutionPhase.Collected;
    }

    /// <summary>Takes every source's items, path by path, converted to this parameter's type.</summary>
    protected virtual void CollectVolatileData_FromSources()
    {
      m_VolatileData.Clear();
      foreach (IGH_Param src in m_Sources)
      {
        src.CollectData();
        IGH_Structure d = src.VolatileData;
        for (int i = 0; i < d.PathCount; i++)
        {
          m_VolatileData.EnsurePath(d.get_Path(i));
          foreach (object o in d.get_Branch(i)) AppendConverted(o, d.get_Path(i));
        }
      }
    }

    void AppendConverted(object o, GH_Path path)
    {
      T item = null;
      if (o != null && !GH_GooConvert.To(o, out item))
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Data conversion failed from " + (o is IGH_Goo ? ((IGH_Goo)o).TypeName : o.GetType().Name) + " to " + TypeName);
        return;
      }
      m_VolatileData.Append(item, path);
    }
  }

  public interface IGH_DataAccess
  {
    bool GetData<T>(int index, out T destination);
    bool GetDataList<T>(int index, List<T> list);
    bool SetData(int index, object data);
    bool SetDataList(int index, IEnumerable data);
    List<T> Util_RemoveNullRefs<T>(List<T> list) where T : class;
    bool Util_EnsureNonNullCount<T>(List<T> list, int count) where T : class;
  }

  /// <summary>The ref form of GetData, which leaves the destination alone when there is no data.</summary>
  public static class GH_DataAccessExtensions
  {
    public static bool GetData<T>(this IGH_DataAccess DA, int index, ref T destination)
    {
      T value;
      if (!DA.GetData(index, out value)) return false;
      destination = value;
      return true;
    }
  }

  /// <summary>The component bases: a component declares inputs and outputs and solves once per item combination.</summary>
  public abstract class GH_Component : GH_ActiveObject
  {
    GH_ComponentParamServer m_params;

    protected GH_Component(string name, string nickname, string description, string category, string subcategory)
      : base(new GH_InstanceDescription(name, nickname, description, category, subcategory)) { }

    public GH_ComponentParamServer Params
    {
      get
      {
        if (m_params == null)
        {
          m_params = new GH_ComponentParamServer();
          RegisterInputParams(new GH_InputParamManager(this));
          RegisterOutputParams(new GH_OutputParamManager(this));
        }
        return m_params;
      }
    }

    protected abstract void RegisterInputParams(GH_InputParamManager pManager);
    protected abstract void RegisterOutputParams(GH_OutputParamManager pManager);
    protected abstract void SolveInstance(IGH_DataAccess DA);

    public class GH_ComponentParamServer
    {
      public readonly List<IGH_Param> Input = new List<IGH_Param>();
      public readonly List<IGH_Param> Output = new List<IGH_Param>();
    }

    public abstract class GH_ParamManager
    {
      protected readonly GH_Component m_owner;
      protected GH_ParamManager(GH_Component owner) { m_owner = owner; }
      protected abstract List<IGH_Param> List { get; }
      public IGH_Param this[int index] { get { return List[index]; } }
      public IGH_Param get_Param(int index) { return List[index]; }

      protected void Add<TGoo>(GH_Param<TGoo> p, object def) where TGoo : class, IGH_Goo
      {
        if (def != null) p.PersistentData.Add(def);
        List.Add(p);
      }
      static GH_ParamAccess A(bool list) { return list ? GH_ParamAccess.list : GH_ParamAccess.item; }
      static GH_Param<TGoo> P<TGoo>(string n, string nn, string d, GH_ParamAccess a) where TGoo : class, IGH_Goo { return new GH_Param<TGoo>(n, nn, d, a); }

      public void Register_PointParam(string n, string nn, string d) { Register_PointParam(n, nn, d, false); }
      public void Register_PointParam(string n, string nn, string d, bool list) { Add(P<GH_Point>(n, nn, d, A(list)), null); }
      public void Register_VectorParam(string n, string nn, string d) { Register_VectorParam(n, nn, d, false); }
      public void Register_VectorParam(string n, string nn, string d, bool list) { Add(P<GH_Vector>(n, nn, d, A(list)), null); }
      public void Register_VectorParam(string n, string nn, string d, On3dVector def, bool list) { Add(P<GH_Vector>(n, nn, d, A(list)), def); }
      public void Register_DoubleParam(string n, string nn, string d) { Register_DoubleParam(n, nn, d, false); }
      public void Register_DoubleParam(string n, string nn, string d, bool list) { Add(P<GH_Number>(n, nn, d, A(list)), null); }
      public void Register_DoubleParam(string n, string nn, string d, double def) { Register_DoubleParam(n, nn, d, def, false); }
      public void Register_DoubleParam(string n, string nn, string d, double def, bool list) { Add(P<GH_Number>(n, nn, d, A(list)), def); }
      public void Register_IntegerParam(string n, string nn, string d) { Add(P<GH_Integer>(n, nn, d, GH_ParamAccess.item), null); }
      public void Register_IntegerParam(string n, string nn, string d, int def, bool list) { Add(P<GH_Integer>(n, nn, d, A(list)), def); }
      public void Register_BooleanParam(string n, string nn, string d) { Add(P<GH_Boolean>(n, nn, d, GH_ParamAccess.item), null); }
      public void Register_BooleanParam(string n, string nn, string d, bool def, bool list) { Add(P<GH_Boolean>(n, nn, d, A(list)), def); }
      public void Register_PlaneParam(string n, string nn, string d) { Register_PlaneParam(n, nn, d, false); }
      public void Register_PlaneParam(string n, string nn, string d, bool list) { Add(new Param_Plane(n, nn, d, A(list)), null); }
      public void Register_PlaneParam(string n, string nn, string d, GH_ParamAccess access) { Add(new Param_Plane(n, nn, d, access), null); }
      public void Register_PlaneParam(string n, string nn, string d, OnPlane def) { Register_PlaneParam(n, nn, d, def, false); }
      public void Register_PlaneParam(string n, string nn, string d, OnPlane def, bool list) { Add(new Param_Plane(n, nn, d, A(list)), def); }
      public void Register_IntervalParam(string n, string nn, string d) { Register_IntervalParam(n, nn, d, false); }
      public void Register_IntervalParam(string n, string nn, string d, bool list) { Add(P<GH_Interval>(n, nn, d, A(list)), null); }
      public void Register_IntervalParam(string n, string nn, string d, OnInterval def) { Register_IntervalParam(n, nn, d, def, false); }
      public void Register_IntervalParam(string n, string nn, string d, OnInterval def, bool list) { Add(P<GH_Interval>(n, nn, d, A(list)), def); }
      public void Register_CircleParam(string n, string nn, string d) { Add(P<GH_Circle>(n, nn, d, GH_ParamAccess.item), null); }
      public void Register_ArcParam(string n, string nn, string d) { Register_ArcParam(n, nn, d, false); }
      public void Register_ArcParam(string n, string nn, string d, bool list) { Add(P<GH_Arc>(n, nn, d, A(list)), null); }
      public void Register_LineParam(string n, string nn, string d) { Register_LineParam(n, nn, d, false); }
      public void Register_LineParam(string n, string nn, string d, bool list) { Add(new Param_Line(n, nn, d, A(list)), null); }
      public void Register_CurveParam(string n, string nn, string d) { Register_CurveParam(n, nn, d, false); }
      public void Register_CurveParam(string n, string nn, string d, bool list) { Add(P<GH_Curve>(n, nn, d, A(list)), null); }
      public void Register_CurveParam(string n, string nn, string d, GH_ParamAccess access) { Add(P<GH_Curve>(n, nn, d, access), null); }
      public void Register_SurfaceParam(string n, string nn, string d, bool list) { Add(P<GH_Surface>(n, nn, d, A(list)), null); }
      public void Register_BRepParam(string n, string nn, string d, bool list) { Add(P<GH_Brep>(n, nn, d, A(list)), null); }
    }

    public class GH_InputParamManager : GH_ParamManager
    {
      public GH_InputParamManager(GH_Component owner) : base(owner) { }
      protected override List<IGH_Param> List { get { return m_owner.m_params.Input; } }
    }

    public class GH_OutputParamManager : GH_ParamManager
    {
      public GH_OutputParamManager(GH_Component owner) : base(owner) { }
      protected override List<IGH_Param> List { get { return m_owner.m_params.Output; } }
    }

    /// <summary>
    /// Solves the component by the host's rules: inputs collect their data; a non-optional input
    /// without data stops the solve (false, with a message); item inputs are matched longest-list
    /// and SolveInstance runs once per combination; outputs keep what every run set, in order.
    /// </summary>
    public bool ComputeData()
    {
      ClearRuntimeMessages();
      foreach (IGH_Param p in Params.Output) p.ClearData();
      foreach (IGH_Param p in Params.Input) p.CollectData();
      foreach (IGH_Param p in Params.Input)
        if (!p.Optional && p.VolatileData.IsEmpty)
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Input parameter " + p.NickName + " failed to collect data");
          foreach (IGH_Param o in Params.Output) o.Phase = GH_SolutionPhase.Failed;
          return false;
        }
      int runs = 1;
      foreach (IGH_Param p in Params.Input)
        if (p.Access == GH_ParamAccess.item) runs = Math.Max(runs, Items(p).Count);
      GH_DataAccess DA = new GH_DataAccess(this);
      for (int run = 0; run < runs; run++)
      {
        DA.Begin(run);
        try { SolveInstance(DA); }
        catch (Exception ex) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Solution exception: " + ex.Message); }
        DA.End();
      }
      foreach (IGH_Param o in Params.Output) o.Phase = GH_SolutionPhase.Computed;
      return true;
    }

    /// <summary>
    /// Flattens every branch into one list, so item inputs are matched across the whole tree. The
    /// host matches data branch by branch and then item by item within each branch.
    /// </summary>
    internal static List<object> Items(IGH_Param p) { return p.VolatileData.AllData().Cast<object>().ToList(); }

    class GH_DataAccess : IGH_DataAccess
    {
      readonly GH_Component m_c;
      int m_run;
      readonly Dictionary<int, IEnumerable> m_out = new Dictionary<int, IEnumerable>();
      public GH_DataAccess(GH_Component c) { m_c = c; }
      public void Begin(int run) { m_run = run; m_out.Clear(); }
      public void End()
      {
        foreach (KeyValuePair<int, IEnumerable> kv in m_out.OrderBy(k => k.Key))
        {
          IGH_Structure s = m_c.Params.Output[kv.Key].VolatileData;
          foreach (object o in kv.Value)
          {
            if (o == null) continue;
            // Every run's output goes onto path {0} here, so any branch structure coming from the
            // inputs is lost. The host gives output items paths that follow the branches of the
            // inputs they came from.
            try { s.AppendData(o, new GH_Path(0)); }
            catch (InvalidCastException ex) { m_c.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, ex.Message); }
          }
        }
      }

      public bool GetData<T>(int index, out T destination)
      {
        destination = default(T);
        IGH_Param p = m_c.Params.Input[index];
        List<object> items = Items(p);
        if (items.Count == 0) return false;
        object o = items[Math.Min(m_run, items.Count - 1)];
        if (GH_GooConvert.To(o, out destination)) return true;
        m_c.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Data conversion failed from " + ((IGH_Goo)o).TypeName + " to " + typeof(T).Name);
        return false;
      }

      public bool GetDataList<T>(int index, List<T> list)
      {
        IGH_Param p = m_c.Params.Input[index];
        list.Clear();
        foreach (object o in Items(p))
        {
          T v;
          if (GH_GooConvert.To(o, out v)) list.Add(v);
          else m_c.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Data conversion failed from " + ((IGH_Goo)o).TypeName + " to " + typeof(T).Name);
        }
        return !p.VolatileData.IsEmpty;
      }

      public bool SetData(int index, object data) { m_out[index] = new[] { data }; return true; }
      public bool SetDataList(int index, IEnumerable data) { m_out[index] = data == null ? new object[0] : data.Cast<object>().ToList(); return true; }
      public List<T> Util_RemoveNullRefs<T>(List<T> list) where T : class { return list.Where(x => x != null).ToList(); }
      public bool Util_EnsureNonNullCount<T>(List<T> list, int count) where T : class { return list != null && list.Count(x => x != null) >= count; }
    }
  }
}
