/*
 * Runs LocalAsynch.exe to its end and checks its printed results and its recorded call duration.
 */
using System;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
  public class LocalAsynchTests
  {
    [Fact]
    public void ThreeCallsReturnTheResultAndTheCallbackCallRecordsItsDuration()
    {
      string output = Programs.Run("LocalAsynch.exe");

      Assert.Equal(3, Regex.Matches(output, "Result = some result").Count);
      Match duration = Regex.Match(output, @"call duration side effect = (\S+)");
      Assert.True(duration.Success, output);
      // The captured token must parse as a TimeSpan, e.g. 00:00:02, within one to five seconds
      // inclusive.
      Assert.InRange(TimeSpan.Parse(duration.Groups[1].Value),
        TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(5));
    }
  }
}
