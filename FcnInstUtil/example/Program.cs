using System;
using FcnInstUtil;

namespace FcnInstUtilExample
{
	class Program
	{
		static void Main( string[] args )
		{
			// With no argument the log goes to FcnInstUtil.log in the current directory.
			string log = args.Length > 0 ? args[0] : "FcnInstUtil.log";

			SvManager sv = new SvManager();
			Console.WriteLine( "StartLog(" + log + "): " + sv.StartLog( log ) );
			Console.WriteLine( "StartSSDP: " + sv.StartSSDP() );
			Console.WriteLine( "StartUPnPHost: " + sv.StartUPnPHost() );
			Console.WriteLine( "InstallUPnPService: " + sv.InstallUPnPService() );
			sv.StopLog();

			// This manager has no log of its own, so its WriteLog calls write nothing.
			NwManager nw = new NwManager();
			Console.WriteLine( "GetNetworkStatus: " + nw.GetNetworkStatus() + ", LANconnected: " + nw.LANconnected + ", InternetConnected: " + nw.InternetConnected );
			Console.WriteLine( "SetPrivateNetwork: " + nw.SetPrivateNetwork() );

			try{
				// A failure here is caught below, and its exception type and message are printed.
				new FwManager();
				Console.WriteLine( "FwManager: created" );
			}catch( Exception e ){
				Console.WriteLine( "FwManager: " + e.GetType().Name + ": " + e.Message );
			}
		}
	}
}
