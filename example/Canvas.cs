// The host's canvas for the example: shows one object of a definition on the canvas stand-in.
using System;

namespace Example
{
  public static class CanvasCommand
  {
    public static int Show(string[] args)
    {
      Console.Error.WriteLine("usage: Example canvas FILE ID ...");
      return 2;
    }
  }
}
