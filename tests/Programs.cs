using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Tests
{
  // Starts a built program under mono, as a user does from the README.
  static class Programs
  {
    public static Process Start(string exe)
    {
      string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exe);
      var info = new ProcessStartInfo("mono", path)
      {
        UseShellExecute = false,
        RedirectStandardInput = true,
        RedirectStandardOutput = true
      };
      return Process.Start(info);
    }

    public static string Run(string exe)
    {
      using (Process p = Start(exe))
        return Finish(p);
    }

    // Reads the program's output to its end; fails, and ends it, if it runs past 30 s.
    public static string Finish(Process p)
    {
      var output = p.StandardOutput.ReadToEndAsync();
      if (!p.WaitForExit(30000))
      {
        p.Kill();
        Assert.Fail("the program did not end");
      }
      return output.Result;
    }
  }
}
