using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using SmartDisplay;
using TeldaTia;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The real main window under Xvfb; its controls are reached through the events they raise.
	/// </summary>
	public class WindowTests : IDisposable
	{
		Form1 form;

		/// <summary>Each test's window is closed as the program would be at shutdown, which stops its device manager.</summary>
		public void Dispose()
		{
			if( form != null ){
				// Calls the private closing handler as an application exit that is not cancelled,
				// which stops the device manager.
				form.GetType().GetMethod( "Form1_FormClosing", BindingFlags.Instance | BindingFlags.NonPublic ).Invoke( form, new object[] { form, new FormClosingEventArgs( CloseReason.ApplicationExitCall, false ) } );
				form.Dispose();
			}
		}

		static T Field<T>( object owner, string name )
		{
			// GetField returns null for a wrong name, so a renamed field fails here with a
			// NullReferenceException.
			return (T)owner.GetType().GetField( name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public ).GetValue( owner );
		}

		static void Raise( Control control, string onEvent, EventArgs e )
		{
			// Calls the control's protected On* method, so its handlers run with no real input.
			typeof( Control ).GetMethod( onEvent, BindingFlags.Instance | BindingFlags.NonPublic ).Invoke( control, new object[] { e } );
		}

		static void Press( Control page, string button )
		{
			// Down then up at (5, 5) inside the button counts as one left click.
			MouseEventArgs e = new MouseEventArgs( MouseButtons.Left, 1, 5, 5, 0 );
			Raise( Field<Control>( page, button ), "OnMouseDown", e );
			Raise( Field<Control>( page, button ), "OnMouseUp", e );
		}

		static string Caption( Control page, string label )
		{
			return Field<spdLabel>( page, label ).CaptionText;
		}

		void Start()
		{
			form = new Form1();
			form.Show();
			Assert.NotNull( form.devManage );
		}

		/// <summary>Clicks the frame's tab in the upload page's tab strip and waits for the lock.</summary>
		static DeviceNode Select( Form1 form, string addr )
		{
			DeviceNode node = null;
			Frames.Wait( () => ( node = Frames.ByAddress( form.devManage, addr ) ) != null && node.Status == DeviceInfo.DeviceStatus.Connect, "the search" );
			int index = 0;
			while( form.devManage.GetDevice( index ) != node )
				index++;
			// Tabs are taken as 164 px wide from x = 4, clicked 80 px in. Index 2 gives 4 + 328 +
			// 80 = 412.
			Raise( Field<TabStrip>( Field<UploadFilePage>( form, "uploadFilePage1" ), "tabStrip1" ), "OnMouseClick", new MouseEventArgs( MouseButtons.Left, 1, 4 + index * 164 + 80, 30, 0 ) );
			Frames.Wait( () => node.IsGuiLock() && node.ulTotalSpace > 0, "the lock" );
			return node;
		}

		[Fact]
		public void StartFindsTheSampleFrameMovesBetweenPagesAndSavesTheFramesOnClose()
		{
			string sample = AppDomain.CurrentDomain.BaseDirectory;
			// Walks up from the build output to the folder holding stubs/frames. TrimEnd lets
			// GetDirectoryName climb a level instead of only dropping the slash.
			while( !Directory.Exists( Path.Combine( sample, "stubs", "frames" ) ) )
				sample = Path.GetDirectoryName( sample.TrimEnd( '/' ) );
			string addr = Path.GetFileName( Directory.GetDirectories( Path.Combine( sample, "stubs", "frames" ) )[0] );
			Directory.CreateDirectory( Path.Combine( Frames.Dir, addr ) );
			// Copied, so the sample folder stays unchanged by the run.
			File.Copy( Path.Combine( sample, "stubs", "frames", addr, "description.xml" ), Path.Combine( Frames.Dir, addr, "description.xml" ), true );

			Start();
			DeviceNode node = Select( form, addr );
			Assert.Equal( "Sample Frame", node.strFriendlyName );

			WizardPages pages = Field<WizardPages>( form, "wizardPages1" );
			Control upload = Field<Control>( form, "uploadFilePage1" ), options = Field<Control>( form, "optionsPage1" ), account = Field<Control>( form, "frameSettingPage1" );
			Frames.Wait( () => Caption( options, "lbDeviceName" ) == "Sample Frame", "the options page" );
			Press( upload, "spOptions" );
			// Pages are 0 upload, 1 options, 2 account. Cancel and Save both return to options.
			Assert.Equal( 1, pages.SelectedIndex );
			Press( options, "spBack" );
			Assert.Equal( 0, pages.SelectedIndex );
			Press( options, "spAccount" );
			Assert.Equal( 2, pages.SelectedIndex );
			Press( account, "spCancel" );
			Assert.Equal( 1, pages.SelectedIndex );
			Press( options, "spAccount" );
			Press( account, "spSave" );
			Assert.Equal( 1, pages.SelectedIndex );

			// Deleting the INI first means the assertion sees only what closing wrote.
			File.Delete( "DeviceManage.ini" );
			Dispose();
			// Cleared so xUnit's Dispose does not close the window a second time.
			form = null;
			Assert.Contains( node.strUDN, File.ReadAllText( "DeviceManage.ini" ) );
		}

		[Fact]
		public void SelectShowsTheFrameADropCopiesToItAndFinishedReleasesIt()
		{
			string src = Directory.CreateDirectory( Path.Combine( Frames.Dir, "src-" + Guid.NewGuid().ToString( "N" ) ) ).FullName;
			string photo = Frames.NewFile( src, "photo.jpg", 3 * 1024 * 1024 );
			string addr = Frames.Make( "Den" );
			Start();
			DeviceNode node = Select( form, addr );
			Control upload = Field<Control>( form, "uploadFilePage1" );
			Frames.Wait( () => Caption( upload, "lbDeviceName" ) == "Den" && Caption( upload, "lbFreeSpace" ) == "1024 MB", "the name and space" );

			DataObject data = new DataObject( DataFormats.FileDrop, new[] { photo } );
			Raise( Field<UploadFile>( upload, "uploadFile1" ), "OnDragDrop", new DragEventArgs( data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy ) );
			Frames.Wait( () => node.IsDownloading(), "the queue" );
			// The queue is awaited first; otherwise this wait could pass before the copy starts.
			Frames.Wait( () => !node.IsDownloading(), "the copy" );
			Assert.Equal( 3 * 1024 * 1024, new FileInfo( Path.Combine( Frames.Media( addr ), "photo.jpg" ) ).Length );
			// 3 * 1024 * 1024 bytes show as 3 MB.
			Frames.Wait( () => Caption( upload, "lbUsedSpace" ) == "3 MB", "the used space" );

			Press( upload, "spDisconnect" );
			Frames.Wait( () => !node.IsGuiLock() && form.devManage.GetActiveDevice() == null, "the release" );
		}

		[Fact]
		public void OptionsDeleteEmptiesTheFrameAndAccountSaveWritesTheEditedNames()
		{
			string addr = Frames.Make( "Study" );
			Directory.CreateDirectory( Frames.Media( addr ) );
			Frames.NewFile( Frames.Media( addr ), "old.jpg", 4096 );
			File.WriteAllText( Path.Combine( Frames.Dir, addr, "properties" ), "S_USER=sam\nF_USER=fay\nP_USER=pat\n" );
			Start();
			DeviceNode node = Select( form, addr );
			Control options = Field<Control>( form, "optionsPage1" ), account = Field<Control>( form, "frameSettingPage1" );
			Frames.Wait( () => Caption( options, "lbDeviceName" ) == "Study", "the options page" );

			// The confirmation is answered OK as soon as it opens.
			Timer answer = new Timer { Interval = 200, Enabled = true };
			answer.Tick += ( s, e ) => { foreach( Form f in new System.Collections.ArrayList( Application.OpenForms ) ) if( f != form ) f.DialogResult = DialogResult.OK; };
			Press( options, "spDelete" );
			answer.Dispose();
			Frames.Wait( () => Directory.GetFiles( Frames.Media( addr ) ).Length == 0, "the delete" );

			Press( options, "spAccount" );
			TextBox sUser = Field<TextBox>( account, "tbSUser" ), pUser = Field<TextBox>( account, "tbPUser" );
			Frames.Wait( () => sUser.Text == "sam" && Field<TextBox>( account, "tbFUser" ).Text == "fay" && pUser.Text == "pat", "the account" );
			sUser.Text = "sue";
			Field<TextBox>( account, "tbSPwd" ).Text = "secret";
			Press( account, "spSave" );
			// Waiting until writing stops makes sure the file is complete before it is read again.
			Frames.Wait( () => File.ReadAllText( Path.Combine( Frames.Dir, addr, "properties" ) ).Contains( "S_USER=sue" ) && !node.IsWritting(), "the save" );
			Assert.Contains( "S_PWD=secret", File.ReadAllText( Path.Combine( Frames.Dir, addr, "properties" ) ) );
		}
	}
}
