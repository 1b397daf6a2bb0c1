/*
 * Holds a console logging helper and a MarshalByRefObject that keeps a running sum per instance
 * and offers a service that logs its start and end times and its thread around a delay. Each
 * Utility method writes to the console and returns the same instance, so calls chain.
 */
using System;
using System.Threading;

namespace RemoteAsynch
{
    public class Utility
    {
        public Utility Time(string msg)
        {
            DateTime time = DateTime.Now;
            Console.Write("\n  {0,-30:G} {1}", msg, time.TimeOfDay);
            return this;
        }
        public Utility ThreadID(string msg)
        {
            // The thread's hash code is printed as its id.
            int threadID = Thread.CurrentThread.GetHashCode();
            Console.Write("\n  {0} thread id = {1}",msg,threadID);
            return this;
        }
        public Utility Title(string title)
        {
            // The rule is two characters longer than the title; "RemoteObj" (9 characters) gets 11
            // '=' characters.
            string temp = new string('=', title.Length + 2);
            Console.Write("\n  {0}", title);
            Console.Write("\n {0}", temp);
            return this;
        }
        public Utility SubTitle(string title)
        {
            string temp = new string('-', title.Length + 2);
            Console.Write("\n  {0}", title);
            Console.Write("\n {0}", temp);
            return this;
        }
        public Utility Line()
        {
            Console.Write("\n");
            return this;
        }
    }
    //----< a functional object >---------------------------------------

    public class RemoteObj : MarshalByRefObject
    {
        /// <summary>
        /// Each instance keeps its own total: RunningSum(3) then RunningSum(4) returns 3, then 7.
        /// </summary>
        int sum = 0;

        public RemoteObj() { }
        //----< disposeal occurs with calls to GC >-----------------------

        ~RemoteObj() {
            Console.Write("\n\n  RemoteObj being destroyed");
        }
        //----< a running sum kept per instance >-------------------------

        public int RunningSum(int n)
        {
            return sum += n;
        }
        //----< this is a service but not static  >-----------------------

        public void aService(int n)
        {
            Utility utility = new Utility();
            utility.Line().Title("RemoteObj");
            utility.Time("starting call at RemoteObj:");
            utility.ThreadID("RemoteObj");
            // Blocks the calling thread for n milliseconds, so the two timestamps differ by at
            // least n.
            Thread.Sleep(n);
            utility.Time("ending call at RemoteObj: ");
        }
    }
}
