using System;
using System.IO;
using System.Threading;
using TeldaTia;
using Xunit;

// The frames share one FRAMES_DIR and the device list one INI file, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>
	/// Frame folders for the BellalioSoap and UPNPLib stand-ins, each test making its own.
	/// </summary>
	static class Frames
	{
		public static readonly string Dir = Path.Combine( Path.GetTempPath(), "frames-" + Guid.NewGuid().ToString( "N" ) );

		static Frames()
		{
			Directory.CreateDirectory( Dir );
			Environment.SetEnvironmentVariable( "FRAMES_DIR", Dir );
		}

		/// <summary>Makes a frame folder with its description; returns the frame's address.</summary>
		public static string Make( string friendlyName )
		{
			string addr = "f" + Guid.NewGuid().ToString( "N" );
			Directory.CreateDirectory( Path.Combine( Dir, addr ) );
			File.WriteAllText( Path.Combine( Dir, addr, "description.xml" ),
				"<?xml version=\"1.0\"?><root xmlns=\"urn:schemas-upnp-org:device-1-0\"><device>" +
				"<deviceType>" + DeviceManage.DeviceType + "</deviceType><friendlyName>" + friendlyName + "</friendlyName>" +
				"<UDN>uuid:" + addr + "</UDN><presentationURL>http://" + addr + "/</presentationURL></device></root>" );
			return addr;
		}

		public static string Media( string addr )
		{
			return Path.Combine( Dir, addr, "media" );
		}

		public static void Wait( Func<bool> done, string what )
		{
			// The pages' timers and handlers run on this thread's message loop.
			for( int i = 0; i < 400 && !done(); i++ ){
				System.Windows.Forms.Application.DoEvents();
				Thread.Sleep( 50 );
			}
			Assert.True( done(), "timed out waiting for " + what );
		}

		/// <summary>Searches with a running manager until the frame is found.</summary>
		public static DeviceNode Find( DeviceManage mgr, string addr )
		{
			DeviceNode found = null;
			mgr.Research();
			Wait( () => ( found = ByAddress( mgr, addr ) ) != null && found.Status == DeviceInfo.DeviceStatus.Connect, "the search" );
			return found;
		}

		public static DeviceNode ByAddress( DeviceManage mgr, string addr )
		{
			for( int i = 0; i < mgr.GetDeviceNum(); i++ )
				if( mgr.GetDevice( i ).strPresentationURL == addr )
					return mgr.GetDevice( i );
			return null;
		}

		/// <summary>Starts the manager; a new frame, found by it, made active and GUI-locked, its space known.</summary>
		public static DeviceNode Locked( DeviceManage mgr, out string addr )
		{
			mgr.SetSoapEnable( true );
			addr = Make( "Frame" );
			DeviceNode node = Find( mgr, addr );
			node.SetActive( true );
			Assert.True( node.SetGuiLock( true ) );
			Wait( () => node.IsGuiLock() && node.ulTotalSpace > 0, "the lock and the space info" );
			return node;
		}

		public static string NewFile( string dir, string name, int size )
		{
			string path = Path.Combine( dir, name );
			File.WriteAllBytes( path, new byte[size] );
			return path;
		}
	}
}
