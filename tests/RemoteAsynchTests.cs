using System.Diagnostics;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
  // Every test here uses port 8086; xunit runs the tests of one class one after another.
  public class RemoteAsynchTests
  {
    static void AssertClientRan(string output)
    {
      Assert.Contains("sum: 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11\n", output);
      Assert.Contains("after synchronous call", output);
      Assert.Contains("after EndInvoke:", output);
      Assert.Contains("finishing CallBack:", output);
      Assert.Contains("after ev.WaitOne():", output);
    }

    [Fact]
    public void EachClientGetsItsOwnObjectAndTheServerServesEverySlowCall()
    {
      using (Process server = Programs.Start("Server.exe"))
      {
        try
        {
          string line;
          do
            line = server.StandardOutput.ReadLine();
          while (line != null && !line.Contains("Server Running"));
          Assert.NotNull(line);

          AssertClientRan(Programs.Run("Client.exe"));
          AssertClientRan(Programs.Run("Client.exe"));
          Assert.Contains("Address already in use", Programs.Run("Server.exe"));

          server.StandardInput.WriteLine();
          string output = Programs.Finish(server);
          Assert.Equal(6, Regex.Matches(output, "starting call at RemoteObj:").Count);
          Assert.Equal(6, Regex.Matches(output, "ending call at RemoteObj:").Count);
        }
        finally
        {
          if (!server.HasExited)
            server.Kill();
        }
      }
    }

    [Fact]
    public void ClientWithoutServerPrintsTheErrorAndEnds()
    {
      string output = Programs.Run("Client.exe");

      Assert.Contains("Connection refused", output);
      Assert.DoesNotContain("sum:", output);
    }
  }
}
