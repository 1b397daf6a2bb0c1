/////////////////////////////////////////////////////////////////////
// Asynch.cs - Demonstrate Asynchronous Behavior and Callbacks     //
//                                                                 //
// Language:    C#                                                 //
// Environment: console mode                                       //
/////////////////////////////////////////////////////////////////////
/*  
 * An asynchronous call returns immediately, so you must either
 * wait for completion of the method using IAsyncResult.AsyncWaitHandle
 * or have the async operation callback a method in the caller.
 * 
 * Use EndInvoke with the BeginInvoke object as its parameter
 * to retrieve the result.  Even if the asynchronous operation has
 * already completed, EndInvoke will return without blocking and
 * will pass the results to the caller.
 */
using System;
using System.Threading;

namespace LocalAsynch
{
  internal class Asynch
  {
    /// <summary>
    /// BeginInvoke and EndInvoke on this delegate type exist only on .NET Framework.
    /// </summary>
    public delegate string SlowCallDelegateType(int secs);
    public ManualResetEvent callBackCompleteEvent;
    public SlowCallDelegateType callDelegate;
    TimeSpan dt_;

    public Asynch()
    {
      callBackCompleteEvent = new ManualResetEvent(false);
      dt_ = DateTime.Now.TimeOfDay;
    }
    ///////////////////////////////////////////////////
    // Do slow work
    public string SlowCall(int millisecs)
    {
      // dt_ holds the start time, then is overwritten with the elapsed span, so getFinishTime
      // gives a duration only after SlowCall returns; for 1000 ms it reads about 00:00:01.
      dt_ = DateTime.Now.TimeOfDay;
      showThread("called");
      Thread.Sleep(millisecs);
      dt_ = DateTime.Now.TimeOfDay - dt_;
      return "some result";
    }

    public void CallBack(IAsyncResult ar)
    {
      // Reset guards against a stale signal, but main waits only after BeginInvoke, so the event
      // must start unset; it is constructed false and only Set here.
      callBackCompleteEvent.Reset();
      
      showTime("callback at:");
      showThread("CallBack");
      // EndInvoke must use the same delegate instance that issued BeginInvoke, so callDelegate has
      // to be assigned before any callback call.
      string ret = callDelegate.EndInvoke(ar);
      Console.Write("\n  Result = {0}\n\n",ret);

      // letting main know it's time to awake
      callBackCompleteEvent.Set();
    }
    public void showThread(string str)
    {
      // The hash code of the Thread object is used as a per-thread tag for comparing the caller
      // and worker threads in the output.
      int i = Thread.CurrentThread.GetHashCode();
      Console.Write("\n  {0} thread id = {1}",str,i);
    }
    ///////////////////////////////////////////////////////////////////
    // Display times

    public void showTime(string msg)
    {
      Console.Write("\n  {0} {1}",msg,DateTime.Now.TimeOfDay);
    }
    public TimeSpan getFinishTime()
    {
      lock (this)
      {
        return dt_;
      }
    }
  }

  /////////////////////////////////////////////////////////////////////
  // Demonstration Program
  //
  internal class Demo
  {
    [STAThread]
    static void Main(string[] args)
    {
      Console.Write("\n  Demonstrate Asynchronous operations ");
      Console.Write("\n =====================================\n");

      /////////////////////////////////////////////////////////
      // Simulate a completely synchronous service
      //
      Console.Write("\n  Synchronous Call:");
      Console.Write("\n -------------------");
      Asynch a = new Asynch();
      a.showThread("caller");
      a.showTime("Before synchronous call:");
      string result = a.SlowCall(1000);
      a.showTime("After synchronous call:");
      Console.Write("\n  Result = {0}\n\n",result);

      //////////////////////////////////////////////////////////
      // Call service asynchronously and wait on the IAsyncResult
      // object's wait handle to detect completion
      //
      Console.Write("\n  Asynchronous Call:");
      Console.Write("\n --------------------");

      // demonstrate async service using async call and 
      // wait on IAsyncResult for completion
      a.showThread("caller");
      a.callDelegate = new Asynch.SlowCallDelegateType(a.SlowCall);
      a.showTime("Before asynchronous call:");
      IAsyncResult ar = a.callDelegate.BeginInvoke(1000,null,null);
      a.showTime("After asynchronous call:");
      // Blocking here makes this call as slow as the synchronous one; the gain is only the work
      // done between BeginInvoke and WaitOne.
      ar.AsyncWaitHandle.WaitOne();         // wait for service to complete
      a.showTime("After wait completes:");
      string ret = a.callDelegate.EndInvoke(ar);
      Console.Write("\n  Result = {0}\n\n",ret);

      //////////////////////////////////////////////////////////////
      // Call service asynchronously and specify a callback function
      //
      Console.Write("\n  Asynchronous Call with Callback:");
      Console.Write("\n ----------------------------------");
      // The callback runs on the worker thread that ran SlowCall, so main must block on
      // callBackCompleteEvent rather than on ar, or it could print and exit before the callback
      // finishes.
      a.showThread("caller");
      AsyncCallback cb = new AsyncCallback(a.CallBack);
      a.showTime("Before asynchronous call:");
      ar = a.callDelegate.BeginInvoke(1000,cb,null);
      a.showTime("After asynchronous call:");
      a.callBackCompleteEvent.WaitOne();

      /////////////////////////////////////////////////////////////////
      // Show the call duration recorded by the service
      Console.Write(
        "\n  call duration side effect = {0}",
        a.getFinishTime()
      );
      Console.Write("\n\n");
    }
  }
}
