///////////////////////////////////////////////////////////////////////////////
// RemoteAsynchClient - asynchronous use of remote services                  //
//   illustrates asynchronous remote methods                                 //
//   client uses client activation of remote object                          //
///////////////////////////////////////////////////////////////////////////////
using System;
using System.Threading;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;        // channel services
using System.Runtime.Remoting.Channels.Tcp;    // TCP services
using System.Runtime.Remoting.Lifetime;

namespace RemoteAsynch 
{
  class Client
  {
    ManualResetEvent ev_;
    Utility display;
    private Client()
    {
      ev_ = new ManualResetEvent(false);
      display = new Utility();
    }

    //- Setup client channel
    private delegate void GetService(int n);

    //-< ChannelServices exist in a channel sink chain >
    private void SetUpChannel()
    {
      TcpClientChannel chan = new TcpClientChannel();
      ChannelServices.RegisterChannel(chan);
    }
    //- Set-up & activate client-activated remote object
    //  Must pass server machine name and port number
    private void Configure(string machine, int port)
    {
      string URI = "tcp://" + machine + ":" + port.ToString();
      // Must run before any "new RemoteObj()", so that construction activates the object on the
      // server at this URI instead of locally.
      RemotingConfiguration.RegisterActivatedClientType 
                         (typeof(RemoteObj), URI);
    }
    //- Callback, called in thread from Pool
    private void CallBackFunction(IAsyncResult ar)
    {
      display.Line().SubTitle("CallBack at end of slow service");
      display.ThreadID("CallBack").Line();
      display.Time("finishing CallBack:");
      // Releases Main, which waits on this event after the callback-style BeginInvoke; it is set
      // only here, so a call that never completes leaves Main blocked.
      ev_.Set();
    }
    //- Client demo
    [STAThread]
    static void Main(string[] args)
    {
      Client client = new Client();
      Utility display = new Utility();
      display.Title("Client for Client-Activated Remote Object").Line();
      ILease lease = null;
      try
      {
        //-< Open channel >
        client.SetUpChannel();

        //-< Open activated remote object >
        client.Configure("localhost", 8086);
        RemoteObj ro = new RemoteObj();
        lease = (ILease)RemotingServices.GetLifetimeService(ro);
        // Renews the lease so the server keeps this object, and its running sum, alive through
        // the whole demo, and not for long after it.
        lease.Renew(TimeSpan.FromMinutes(1));

        //-<Demonstrate running on client thread >
        display.ThreadID("client main").Line();

        //-< define number of iterations for slow thing >
        Int32 n = 1000;

        //-< Demonstrate server state updated by calls from client >
        display.SubTitle("demo uses state held on Client-Activated Server");
        Console.Write("\n  sum: ");
        // Ten calls in the loop plus one after print eleven values; each grows from server-held
        // state, so the sequence shows the same object answered every call.
        for (int i = 0; i < 10; ++i)
          Console.Write("{0}, ", ro.RunningSum(1));
        Console.Write("{0}", ro.RunningSum(1));
        Console.Write("\n\n");

        //-<Slow thing, synchronous call >
        display.SubTitle("Synchronous call to a slow service");
        display.Time("making synchronous call:");
        ro.aService(n);         // synchronous call
        display.Time("after synchronous call").Line();

        //-<Slow thing, asynchronous call waiting on EndInvoke >
        display.SubTitle("Asynchronous call to a slow service");
        GetService gs = new GetService(ro.aService);
        display.Time("before BeginInvoke:");
        IAsyncResult ar = gs.BeginInvoke(n, null, null);
        display.Time("after BeginInvoke:");
        // Blocks until the remote call finishes, so the time after BeginInvoke shows the caller
        // was free meanwhile.
        gs.EndInvoke(ar);
        display.Time("after EndInvoke:");
        display.Line();

        //- <Slow thing, asynchronous call with callback >
        display.SubTitle("Asynchronous call to a slow service with callback");
        display.ThreadID("caller").Line();
        AsyncCallback cb = 
          new AsyncCallback(client.CallBackFunction);
        display.Time("before BeginInvoke:");
        ar = gs.BeginInvoke(n, cb, null); // give it callback function
        display.Time("after BeginInvoke:");
        // The callback runs on a pool thread and may finish after BeginInvoke returns, so Main
        // blocks here; without the wait, Main could reach the finally block and cut the lease
        // before the callback prints.
        client.ev_.WaitOne();             // blocks until callback done
        display.Time("after ev.WaitOne():");
      }
      catch (Exception ex)
      {
        Console.Write("\n\n  {0}\n\n", ex.Message);
      }
      finally
      {
        // Renew only ever lengthens a lease, so zero leaves it to run out on its own; lease
        // stays null if activation failed, so nothing is renewed then.
        if (lease != null)
          lease.Renew(TimeSpan.Zero);
        Console.Write("\n\n");
      }
    }
  }
}
