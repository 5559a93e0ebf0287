// Stand-in for the node-editor host: data trees (paths and branches of items).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Data
{
  public class GH_Path
  {
    readonly int[] m_idx;
    public GH_Path(params int[] indices) { m_idx = indices.Length == 0 ? new[] { 0 } : (int[])indices.Clone(); }
    public override bool Equals(object obj) { GH_Path p = obj as GH_Path; return p != null && p.m_idx.SequenceEqual(m_idx); }
    public override int GetHashCode() { return m_idx.Aggregate(17, (h, i) => h * 31 + i); }
    public override string ToString() { return "{" + string.Join(";", m_idx) + "}"; }
  }

  public interface IGH_Structure
  {
    int PathCount { get; }
    GH_Path get_Path(int index);
    IList get_Branch(int index);
    int DataCount { get; }
    bool IsEmpty { get; }
    void Clear();
    /// <summary>Appends an item of any data type, converting it to the tree's own type (null stays null).</summary>
    void AppendData(object data, GH_Path path);
    IEnumerable<IGH_Goo> AllData();
  }

  /// <summary>Branches of items, each under a path, in the order the paths were made.</summary>
  public class GH_Structure<T> : IGH_Structure, IEnumerable<T> where T : class, IGH_Goo
  {
    readonly List<GH_Path> m_paths = new List<GH_Path>();
    readonly List<List<T>> m_data = new List<List<T>>();

    public int PathCount { get { return m_paths.Count; } }
    public GH_Path get_Path(int index) { return m_paths[index]; }
    public IList get_Branch(int index) { return m_data[index]; }
    public IList<List<T>> Branches { get { return m_data; } }
    public int DataCount { get { return m_data.Sum(b => b.Count(x => x != null)); } }
    public bool IsEmpty { get { return DataCount == 0; } }
    public void Clear() { m_paths.Clear(); m_data.Clear(); }

    public List<T> EnsurePath(GH_Path path)
    {
      int i = m_paths.IndexOf(path);
      if (i >= 0) return m_data[i];
      // A new path is appended after all earlier ones, so branches stay in the order they were
      // first used; the host's own data tree keeps its branches sorted by path instead.
      m_paths.Add(path); m_data.Add(new List<T>());
      return m_data[m_data.Count - 1];
    }

    public void Append(T item, GH_Path path) { EnsurePath(path).Add(item); }

    public void AppendData(object data, GH_Path path)
    {
      T item = null;
      if (data != null && !GH_GooConvert.To(data, out item)) throw new InvalidCastException("Data conversion failed to " + typeof(T).Name);
      Append(item, path);
    }

    public void TrimExcess() { foreach (List<T> b in m_data) b.TrimExcess(); }

    public IEnumerable<IGH_Goo> AllData() { return m_data.SelectMany(b => b).Where(x => x != null).Cast<IGH_Goo>(); }

    /// <summary>Every item that is not null, branch by branch.</summary>
    public IEnumerator<T> GetEnumerator() { return m_data.SelectMany(b => b).Where(x => x != null).GetEnumerator(); }
    IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
  }
}
