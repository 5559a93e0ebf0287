using System.Collections.Generic;
using System.IO;
using Xunit;

namespace Tests
{
  /// <summary>Runs definition lines through the example, as a user does, and returns its output lines.</summary>
  public static class Host
  {
    public static List<string> Run(params string[] lines)
    {
      StringWriter w = new StringWriter();
      Example.Program.Run(lines, w, null);
      return new List<string>(w.ToString().Replace("\r", "").Split('\n'));
    }

    /// <summary>Asserts that every expected line is among the output lines.</summary>
    public static void Has(List<string> output, params string[] expected)
    {
      foreach (string e in expected) Assert.Contains(e, output);
    }
  }
}
