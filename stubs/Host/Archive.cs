// Stand-in for the node-editor host: the document archive that objects write their values into
// and read them back from.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace GH_IO.Serialization
{
  public interface GH_IWriter
  {
    void SetDouble(string name, double value);
  }

  public interface GH_IReader
  {
    double GetDouble(string name);
  }

  /// <summary>One object's archive: named values kept as invariant text.</summary>
  public class GH_Chunk : GH_IWriter, GH_IReader
  {
    public readonly Dictionary<string, string> Items = new Dictionary<string, string>();
    public void SetDouble(string name, double value) { Items[name] = value.ToString("R", CultureInfo.InvariantCulture); }
    public double GetDouble(string name)
    {
      string s;
      if (!Items.TryGetValue(name, out s)) throw new KeyNotFoundException("No item named '" + name + "' in the archive");
      return double.Parse(s, CultureInfo.InvariantCulture);
    }
  }
}
