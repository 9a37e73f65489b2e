using System;
using System.IO;
using System.Linq;
using TeldaTia;
using Xunit;

namespace Tests
{
	public class DeviceManageTests : IDisposable
	{
		// Only one manager may take the frames' answers at a time, so each test's is stopped after it.
		DeviceManage mgr = new DeviceManage( IntPtr.Zero );

		public void Dispose()
		{
			mgr.SetSoapEnable( false );
		}

		[Fact]
		public void SearchFindsAFrameAndASecondSearchMarksARemovedOneDisconnected()
		{
			string addr = Frames.Make( "Living Room" );
			DeviceNode node = Frames.Find( mgr, addr );
			Assert.Equal( "Living Room", node.strFriendlyName );
			Assert.Equal( "uuid:" + addr, node.strUDN );

			Directory.Delete( Path.Combine( Frames.Dir, addr ), true );
			mgr.Research();
			Frames.Wait( () => node.Status == DeviceInfo.DeviceStatus.Disconnect, "the disconnect" );
		}

		[Fact]
		public void LockIsGrantedAndSpaceInfoArrives()
		{
			string addr;
			DeviceNode node = Frames.Locked( mgr, out addr );
			Assert.Same( node, mgr.GetActiveDevice() );
			Assert.Equal( 1048576UL, node.ulTotalSpace );
			Assert.Equal( 1048576UL, node.ulFreeSpace );
		}

		[Fact]
		public void DroppedFilesAndPlaylistAreCopiedToTheFrame()
		{
			string src = Directory.CreateDirectory( Path.Combine( Frames.Dir, "src-" + Guid.NewGuid().ToString( "N" ) ) ).FullName;
			string a = Frames.NewFile( src, "a.jpg", 300000 ), b = Frames.NewFile( src, "b.mp3", 200000 );
			string bad = Frames.NewFile( src, "notes.txt", 10 );
			Frames.NewFile( src, "c.avi", 700000 );
			Frames.NewFile( src, "d.png", 50000 );
			File.WriteAllText( Path.Combine( src, "mix.m3u" ), "c.avi\r\nd.png\r\n" );

			string addr;
			DeviceNode node = Frames.Locked( mgr, out addr );
			ulong max = 0;
			Assert.True( node.SetFileList( new[] { a, b, bad, Path.Combine( src, "mix.m3u" ) } ) );
			Frames.Wait( () => node.IsDownloading(), "the queue" );
			Frames.Wait( () => { max = Math.Max( max, node.ulDownloadBytes ); return !node.IsDownloading(); }, "the copy" );

			Assert.Equal( 1250000UL, max );
			string media = Frames.Media( addr );
			Assert.Equal( new[] { "a.jpg", "b.mp3", "c.avi", "d.png", "mix.m3u" }, Directory.GetFiles( media ).Select( Path.GetFileName ).OrderBy( n => n ) );
			Assert.Equal( 700000, new FileInfo( Path.Combine( media, "c.avi" ) ).Length );
			Assert.Equal( new[] { "c.avi", "d.png" }, File.ReadAllLines( Path.Combine( media, "mix.m3u" ) ) );
		}

		[Fact]
		public void CancelEmptiesTheQueue()
		{
			string src = Directory.CreateDirectory( Path.Combine( Frames.Dir, "src-" + Guid.NewGuid().ToString( "N" ) ) ).FullName;
			string[] files = Enumerable.Range( 0, 5 ).Select( i => Frames.NewFile( src, i + ".jpg", 4000000 ) ).ToArray();
			string addr;
			DeviceNode node = Frames.Locked( mgr, out addr );
			node.SetFileList( files );
			Frames.Wait( () => node.IsDownloading() && node.GetDownloadItem().nState == 1, "the first copy" );
			Assert.True( node.CancelTransmit() );
			Frames.Wait( () => !node.IsDownloading(), "the cancel" );
			Assert.True( Directory.GetFiles( Frames.Media( addr ) ).Length < files.Length );
		}

		[Fact]
		public void DeleteAllFilesEmptiesTheMedia()
		{
			string addr;
			DeviceNode node = Frames.Locked( mgr, out addr );
			Directory.CreateDirectory( Frames.Media( addr ) );
			Frames.NewFile( Frames.Media( addr ), "old.jpg", 2048 );
			Assert.True( node.DeleteAllFiles() );
			Frames.Wait( () => Directory.GetFiles( Frames.Media( addr ) ).Length == 0, "the delete" );
		}

		[Fact]
		public void AccountPropertiesAreWrittenAndReadBack()
		{
			string addr = Frames.Make( "Kitchen" );
			DeviceNode node = Frames.Find( mgr, addr );
			node.strSUser = "sam"; node.strSPwd = "s1"; node.strFUser = "fay"; node.strFPwd = "f1"; node.strPUser = "pat"; node.strPPwd = "p1";
			node.bPandoraSupport = false;
			node.WriteProperties();
			Frames.Wait( () => File.Exists( Path.Combine( Frames.Dir, addr, "properties" ) ) && !node.IsWritting(), "the write" );
			Assert.Equal( new[] { "S_USER=sam", "S_PWD=s1", "F_USER=fay", "F_PWD=f1" }, File.ReadAllLines( Path.Combine( Frames.Dir, addr, "properties" ) ) );

			node.bPandoraSupport = true;
			node.strPUser = "pam";
			node.WriteProperties();
			Frames.Wait( () => File.ReadAllText( Path.Combine( Frames.Dir, addr, "properties" ) ).Contains( "P_USER=pam" ), "the second write" );

			node.strPUser = "";
			node.ReadProperties();
			Frames.Wait( () => node.strPUser == "pam" && !node.IsReading(), "the read" );
			Assert.Equal( new[] { "Kitchen", "sam", "fay", "pam", "" }, new[] { node.strName, node.strSUser, node.strFUser, node.strPUser, node.strSPwd } );
		}

		[Fact]
		public void UnloadSavesTheFramesThatLoadRestores()
		{
			mgr.SetSoapEnable( true );
			string addr = Frames.Make( "Hall" );
			Frames.Find( mgr, addr );
			mgr.Unload();
			Directory.Delete( Path.Combine( Frames.Dir, addr ), true );

			DeviceManage next = new DeviceManage( IntPtr.Zero );
			next.Load();
			DeviceNode node = Frames.ByAddress( next, addr );
			Assert.Equal( new[] { "uuid:" + addr, "Hall" }, new[] { node.strUDN, node.strFriendlyName } );
			Frames.Wait( () => node.Status == DeviceInfo.DeviceStatus.Disconnect && !node.bSearched, "the search" );
		}
	}
}

namespace Tests
{
	public class DeviceNodeRulesTests
	{
		/// <summary>A locked node of a new frame with its space known and the files queued; Execute is the test's to call.</summary>
		static DeviceNode Queued( params string[] names )
		{
			string addr = Frames.Make( "Rules" );
			string src = Directory.CreateDirectory( Path.Combine( Frames.Dir, "src-" + addr ) ).FullName;
			DeviceNode node = new DeviceNode( IntPtr.Zero, Path.Combine( src, "rules.ini" ), "uuid:" + addr );
			node.strUDN = "uuid:" + addr;
			node.strPresentationURL = addr;
			node.CommandHandle( (int)DeviceCommand.SET_GUI_LOCK, 0, 0 );
			node.SetSpaceInfo( 1048576, 1048576 );
			node.SetFileList( names.Select( n => Frames.NewFile( src, n, 1000 * ( n.Length ) ) ).ToArray() );
			Frames.Wait( () => node.GetDownloadItemNum() == names.Length, "the queue" );
			return node;
		}

		[Fact]
		public void NoRoomSkipsOneItemAndFileLimitCancelsTheQueue()
		{
			DeviceNode node = Queued( "a.jpg", "bb.jpg", "ccc.jpg" );
			node.Execute();
			node.CommandHandle( (int)DeviceCommand.SET_FILE, 0, 3 );
			node.Execute();
			node.Execute();
			Assert.Equal( 2, node.GetDownloadItemNum() );
			Assert.Equal( "bb.jpg", node.GetDownloadItem().fi.Name );
			Assert.Equal( 5000UL, node.ulDownloadBytes );

			node.Execute();
			node.CommandHandle( (int)DeviceCommand.SET_FILE, 0, 5 );
			node.Execute();
			Assert.False( node.IsDownloading() );
			Assert.Equal( 0UL, node.ulDownloadBytes );
		}

		[Fact]
		public void FailedSetFileIsResentAfterFiveSecondsAndSkippedAfterThreeTries()
		{
			DeviceNode node = Queued( "a.jpg", "b.jpg" );
			DownloadItem di = node.GetDownloadItem();
			node.Execute();
			node.CommandHandle( (int)DeviceCommand.SET_FILE, -1, 0 );
			node.Execute();
			Assert.Equal( new[] { 1, 0 }, new[] { di.nState, di.nRetry } );
			for( int retry = 1; retry <= 2; retry++ )
			{
				di.dTimeStamp -= 5;
				node.Execute();
				Assert.Equal( new[] { 0, retry }, new[] { di.nState, di.nRetry } );
				node.Execute();
				Assert.Equal( 1, di.nState );
				node.CommandHandle( (int)DeviceCommand.SET_FILE, -1, 0 );
			}
			di.dTimeStamp -= 5;
			node.Execute();
			node.Execute();
			Assert.Equal( "b.jpg", node.GetDownloadItem().fi.Name );
			Assert.Equal( 5000UL, node.ulDownloadBytes );
		}

		[Fact]
		public void PlsEntriesAreQueuedWithTheirPlaylistFlagsAndAnEmptyM3uAddsNothing()
		{
			string addr = Frames.Make( "Pls" );
			string dir = Directory.CreateDirectory( Path.Combine( Frames.Dir, "pls-" + addr ) ).FullName;
			Frames.NewFile( dir, "a.jpg", 10 );
			Frames.NewFile( dir, "b.mp3", 10 );
			File.WriteAllText( Path.Combine( dir, "party.mix.pls" ), "[playlist]\r\nnumberofentries=3\r\nFile1=a.jpg\r\nFile2=missing.jpg\r\nfile3=b.mp3\r\n" );
			File.WriteAllText( Path.Combine( dir, "empty.m3u" ), "" );
			DeviceNode node = new DeviceNode( IntPtr.Zero, Path.Combine( dir, "rules.ini" ), "uuid:" + addr );
			node.strPresentationURL = addr;
			node.SetSpaceInfo( 1048576, 1048576 );
			node.SetFileList( new[] { Path.Combine( dir, "empty.m3u" ), Path.Combine( dir, "party.mix.pls" ) } );
			Frames.Wait( () => node.GetDownloadItemNum() == 2, "the queue" );

			Assert.Equal( "a.jpg", node.GetDownloadItem().fi.Name );
			Assert.Equal( 3, node.GetDownloadItem().nPlayListFlag );
			Assert.Equal( Path.Combine( dir, "party.mix.pls" ), node.GetDownloadItem().strPlayList );
			node.SetDownloadCompleteOrCancel( false );
			Assert.Equal( "b.mp3", node.GetDownloadItem().fi.Name );
			Assert.Equal( 5, node.GetDownloadItem().nPlayListFlag );
		}
	}
}
