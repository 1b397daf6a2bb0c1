/*
 *  This package provides a C# server demonstrating Client-Activated
 *  Remoting, based on .Net Remoting support in the .Net Framework.
 *  It is expected to run on port 8086 and requires the Class RemoteObj to
 *  be available on the server.
 */

using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;


namespace RemoteAsynch
{
    class Server
    {
        [STAThread]
        static void Main(string[] args)
        {
            Utility u = new Utility();
            u.Title("Server for Client-Activated Remote Object");
            try
            {
                // If port 8086 is already in use this throws, and the catch below only prints the
                // message before Main returns.
                TcpServerChannel serverChannel = new TcpServerChannel(8086);
                ChannelServices.RegisterChannel(serverChannel);

                // Client-activated, so each client's new RemoteObj creates its own instance on
                // this server, one per client rather than shared.
                RemotingConfiguration.RegisterActivatedServiceType(
                    typeof(RemoteObj));
                Console.Write(
                  "\n\n  Server Running - press enter to exit\n\n");
                Console.ReadLine();  // must keep Main thread active
            }
            catch (Exception ex)
            {
                Console.Write("\n\n  {0}\n\n", ex.Message);
            }
        }
    }
}
