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
  }

  public class PrimitiveJobs
  {
    [Fact]
    public void Line()
    {
      Assert.Contains("ln.L = line (0,0,0) to (3,4,0) length 5", Host.Run("ln = Component_Line A=0,0,0 B=3,4,0"));
    }
  }
}
