/*
 * Checks the remoting Server and Client programs three ways: two clients against a running
 * Server.exe, a client against the activated RemoteObj type hosted in this process so its lease
 * can be read, and a client with no server listening.
 */
using System;
using System.Diagnostics;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Remoting.Lifetime;
using System.Runtime.Remoting.Services;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
  // Every test here uses port 8086; xunit runs the tests of one class one after another.
  public class RemoteAsynchTests
  {
    /// <summary>
    /// Needs the full sum line, with its newline, and the marker printed after each kind of call.
    /// </summary>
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
          // Reads lines until the ready marker; null means the output ended first, and the
          // assertion below then fails.
          do
            line = server.StandardOutput.ReadLine();
          while (line != null && !line.Contains("Server Running"));
          Assert.NotNull(line);

          AssertClientRan(Programs.Run("Client.exe"));
          AssertClientRan(Programs.Run("Client.exe"));
          // A second server must fail to bind the port that the first still holds.
          Assert.Contains("Address already in use", Programs.Run("Server.exe"));

          // One input line should end the server; Finish fails the test if it runs past 30 s.
          server.StandardInput.WriteLine();
          string output = Programs.Finish(server);
          Assert.Equal(6, Regex.Matches(output, "starting call at RemoteObj:").Count);
          Assert.Equal(6, Regex.Matches(output, "ending call at RemoteObj:").Count);
        }
        finally
        {
          // Frees the port for the next test when an assertion failed before the server ended.
          if (!server.HasExited)
            server.Kill();
        }
      }
    }

    // Keeps the object that the server side creates for a client.
    class Tracker : ITrackingHandler
    {
      public MarshalByRefObject Object;
      public void MarshaledObject(object obj, ObjRef or) { if (obj is RemoteAsynch.RemoteObj) Object = (MarshalByRefObject)obj; }
      public void UnmarshaledObject(object obj, ObjRef or) { }
      public void DisconnectedObject(object obj) { }
    }

    // Sets up the server as Server.cs does, but in this process, so the object's lease can be read.
    [Fact]
    public void TheClientLeavesItsObjectNoLongerThanTheServersDefaultLease()
    {
      var tracker = new Tracker();
      var channel = new TcpServerChannel(8086);
      TrackingServices.RegisterTrackingHandler(tracker);
      ChannelServices.RegisterChannel(channel, false);
      try
      {
        // Each client activation creates a new server object, which the tracker records when it is
        // marshaled.
        RemotingConfiguration.RegisterActivatedServiceType(typeof(RemoteAsynch.RemoteObj));
        AssertClientRan(Programs.Run("Client.exe"));

        var lease = (ILease)RemotingServices.GetLifetimeService(tracker.Object);
        // The time left on the lease must be below the default LeaseTime.
        Assert.True(lease.CurrentLeaseTime < LifetimeServices.LeaseTime, lease.CurrentLeaseTime.ToString());
      }
      finally
      {
        // Releases port 8086 and the tracking handler even when the client or an assertion fails.
        channel.StopListening(null);
        ChannelServices.UnregisterChannel(channel);
        TrackingServices.UnregisterTrackingHandler(tracker);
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
