using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using FcnInstUtil;
using Xunit;

namespace Tests
{
	public class FcnInstUtilTests
	{
		/// <summary>
		/// Exposes the inherited OSversion so the test can predict the log's first line.
		/// </summary>
		class Sv : SvManager { public string Os { get { return OSversion; } } }
		class Nw : NwManager { public string Os { get { return OSversion; } } }

		/// <summary>
		/// Any action runs between StartLog and StopLog, so the returned lines hold exactly what it
		/// logged; the temp file is deleted afterwards.
		/// </summary>
		static string[] Log( FcnInstUtil_base mgr, System.Action run )
		{
			string path = Path.GetTempFileName();
			Assert.True( mgr.StartLog( path ) );
			run();
			mgr.StopLog();
			string[] lines = File.ReadAllLines( path );
			File.Delete( path );
			return lines;
		}

		[Fact]
		public void StartLogWritesTheOsLineAndFailsForAFileThatCannotBeMade()
		{
			Sv sv = new Sv();
			Assert.Equal( new[] { "OS : " + sv.Os }, Log( sv, () => { } ) );
			// The folder does not exist, so the log file cannot be created and StartLog must
			// report false.
			Assert.False( new SvManager().StartLog( Path.Combine( Path.GetTempPath(), "no-such-dir", "x.log" ) ) );
		}

		[Fact]
		public void StartServiceOfAMissingServiceTriesThreeTimesThenNetExe()
		{
			Sv sv = new Sv();
			bool result = true;
			string[] lines = Log( sv, () => result = sv.StartService( "NoSuchService" ) );
			Assert.False( result );
			// Three attempts, each logging its call and its false result, come before the
			// command-line fallback, which must be the last two lines.
			Assert.Equal( 3, lines.Count( l => l == "StartService <== NoSuchService" ) );
			Assert.Equal( 3, lines.Count( l => l.StartsWith( "StartService ==> (false)" ) ) );
			Assert.Equal( "StartServiceByCmdLine <== NoSuchService", lines[lines.Length - 2] );
			Assert.StartsWith( "StartServiceByCmdLine ==> (false)", lines[lines.Length - 1] );
		}

		[Fact]
		public void NetworkStatusAndPrivateNetworkFollowThisMachinesInterfaces()
		{
			Nw nw = new Nw();
			// LANconnected is expected only on Vista with an interface that is up and not
			// loopback.
			bool vista = nw.Os == "Vista";
			bool any = NetworkInterface.GetAllNetworkInterfaces().Any( n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback );

			// GetNetworkStatus returns true whether or not any interface is up.
			Assert.True( nw.GetNetworkStatus() );
			Assert.Equal( vista && any, nw.LANconnected );

			bool set = false;
			string[] lines = Log( nw, () => set = nw.SetPrivateNetwork() );
			// Off Vista there is nothing to change, so the call succeeds; on Vista it needs a
			// connected interface.
			Assert.Equal( !vista || any, set );
			if( vista && any ){
				Assert.Equal( "SetPrivateNetwork ==> (true)", lines.Last() );
				// The first connected network is made private; a disconnected one is passed over.
				NETWORKLIST.INetwork[] nets = new NETWORKLIST.NetworkListManagerClass().GetNetworks( NETWORKLIST.NLM_ENUM_NETWORK.NLM_ENUM_NETWORK_ALL ).Cast<NETWORKLIST.INetwork>().ToArray();
				Assert.Equal( NETWORKLIST.NLM_NETWORK_CATEGORY.NLM_NETWORK_CATEGORY_PRIVATE, nets.First( n => n.GetConnectivity() != NETWORKLIST.NLM_CONNECTIVITY.NLM_CONNECTIVITY_DISCONNECTED ).GetCategory() );
				Assert.All( nets.Where( n => n.GetConnectivity() == NETWORKLIST.NLM_CONNECTIVITY.NLM_CONNECTIVITY_DISCONNECTED ), n => Assert.Equal( NETWORKLIST.NLM_NETWORK_CATEGORY.NLM_NETWORK_CATEGORY_PUBLIC, n.GetCategory() ) );
			}
		}
	}
}
