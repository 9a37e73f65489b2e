using System;
using System.Management;
using System.ServiceProcess;

namespace FcnInstUtil
{
	/// <summary>
	/// サービスを管理するクラス
	/// </summary>
	public class SvManager : FcnInstUtil_base
	{

		public SvManager()
		{
		}

		public bool StartSSDP()
		{
			return( StartService( "SSDPSRV" ) );
		}

		public bool StartUPnPHost()
		{
			return( StartService( "upnphost" ) );
		}



		/// <summary>
		/// 指定サービスを開始状態にする
		/// 開始できない場合、スタートアップの種類を自動にして起動を試みる
		/// </summary>
		/// <param name="name">サービス名</param>
		/// <returns>成功:true 失敗:false</returns>
		public bool StartService( string name )
		{
			bool bResult = false;

			// 実行に失敗する場合があるので、３回試す
			int count = 0;
			// At most three StartServiceEx attempts run back to back with no delay, then net.exe
			// is tried once.
			while( true ){
				bResult = StartServiceEx( name );
				if( bResult ){
					break;
				}
				count++;
				if( 3 <= count ){
					break;
				}
			}

			if( !bResult ){
				// c#で実現出来ないとき、netで起動する
				bResult = StartServiceByCmdLine( name );
			}

			return( bResult );
		}


		/// <summary>
		/// 指定サービスを開始状態にする
		/// 開始できない場合、スタートアップの種類を自動にして起動を試みる
		/// </summary>
		/// <param name="name">サービス名</param>
		/// <returns>成功:true 失敗:false</returns>
		private bool StartServiceEx( string name )
		{
			WriteLog( "StartService <== " + name );

			try{
				//指定したサービスを操作するためのServiceControllerを作成する
				using( System.ServiceProcess.ServiceController sc = new System.ServiceProcess.ServiceController( name ) )
				// 指定サービスのスタートアップ状態を「自動」にする
				if( sc != null ){
					// Single quotes are escaped so that a name containing ' cannot end the WQL key
					// string early.
					string strWMIpath = "Win32_Service.Name='" + name.Replace( "'", "\\'" ) + "'"; //意外と単純な文字列

					//strを使ってオブジェクトのパスを作成
					ManagementPath mmPath=new ManagementPath( strWMIpath );

					//パスを指定してWMIを作成
					if( mmPath != null ){
						using( ManagementObject mmObj = new ManagementObject( mmPath ) )
						if( mmObj != null ){
							//メソッド実行
							object[] changestartmode = new object[]{ "Automatic" };
							// The start mode is set to Automatic before any start attempt, so it
							// stays Automatic even if the start fails.
							mmObj.InvokeMethod( "ChangeStartMode", changestartmode );
							mmObj.Dispose();
					
							sc.InitializeLifetimeService();

							sc.ServiceName.Equals( name );

							//サービスの状態を取得
							switch( sc.Status ){
								// A WaitForStatus timeout throws after 10 seconds, and the catch
								// turns this into false, which triggers a retry.
								case ServiceControllerStatus.Stopped: // サービスが停止中のとき
									//サービスを開始して、１０秒待つ
									sc.Start();
									sc.WaitForStatus( ServiceControllerStatus.Running, new TimeSpan(0, 0, 10 ) );
									sc.Refresh();
									break;
								case ServiceControllerStatus.StopPending: // サービスが停止開始待ちのとき
									// サービスが停止になるまで、まって、サービスを開始して、１０秒待つ
									sc.WaitForStatus( ServiceControllerStatus.Stopped, new TimeSpan( 0, 0, 10 ) );
									sc.Start();
									sc.WaitForStatus( ServiceControllerStatus.Running, new TimeSpan( 0, 0, 10 ) );
									sc.Refresh();
									break;
								case ServiceControllerStatus.StartPending: // サービスが開始待ちのとき
									// サービスが開始になるまで、まって、１０秒待つ
									sc.WaitForStatus( ServiceControllerStatus.Running, new TimeSpan( 0, 0, 10 ) );
									sc.Refresh();
									break;
								case ServiceControllerStatus.Running: // サービスが開始中のとき
									break;
								// Paused and Continue/Pause pending states land here; Start on a
								// paused service can throw, which becomes a retry.
								default: // だめだったらやってみる
									//サービスを開始して、１０秒待つ
									sc.Start();
									sc.WaitForStatus( ServiceControllerStatus.Running, new TimeSpan(0, 0, 10 ) );
									sc.Refresh();
									break;
							}
							// True means the service reached Running within the waits; no later
							// status is checked.
							sc.Close();
							WriteLog( "StartService ==> (true)" );
							return( true );
						}else{
							WriteLog( "StartService ==> (false), " + "Can't new ManagementObject");
						}
					}else{
						WriteLog( "StartService ==> (false), " + "Can't new ManagementPath");
					}
				}else{
					WriteLog( "StartService ==> (false), " + "Can't new ServiceControlle");
				}

			}catch ( Exception e ){
				Console.WriteLine( "Exception:" + e.Message );
				WriteLog( "StartService ==> (false), " + "Exception:" + e.Message );
			}
			return( false );
		}


		/// <summary>
		/// 指定サービスを開始状態にする（c#が使えないとき、直接コマンドを起動する）
		/// </summary>
		/// <param name="name">サービス名</param>
		/// <returns>成功:true 失敗:false</returns>
		private bool StartServiceByCmdLine( string name )
		{
			bool bResult = false;

			WriteLog( "StartServiceByCmdLine <== " + name );

			System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo();
			if( psi != null ){

				psi.FileName = "net.exe";
				// Double quotes are removed from the name so it stays one quoted argument; a null
				// name becomes "".
				psi.Arguments = "start \"" + ( name ?? "" ).Replace( "\"", "" ) + "\"";
				psi.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
				psi.CreateNoWindow = false;
				psi.UseShellExecute = false;

				try{
					using ( System.Diagnostics.Process p = System.Diagnostics.Process.Start( psi ) ){
						// The exit code of net.exe is ignored; the outcome is judged only by the
						// service status afterwards.
						p.WaitForExit();
					}
					// 処理結果を確認する
					using( System.ServiceProcess.ServiceController sc = new System.ServiceProcess.ServiceController( name ) )
					{
						if( sc != null ){
							sc.InitializeLifetimeService();
							sc.ServiceName.Equals( name );
							// StartPending counts as success here, which is looser than
							// StartServiceEx.
							if( sc.Status == ServiceControllerStatus.StartPending || sc.Status == ServiceControllerStatus.Running ){
								bResult = true;
								WriteLog( "StartServiceByCmdLine ==> (true), Service status is running" );
							}else{
								WriteLog( "StartServiceByCmdLine ==> (false), Service status is not running" );
							}
						}
					}
				}catch( Exception e ){
					WriteLog( "StartServiceByCmdLine ==> (false), Exception : Process start, " + e.Message );
				}
			}else{
				WriteLog( "StartServiceByCmdLine ==> (false), Can't new ProcessStartInfo" );
			}

			return( bResult );
		}


		/// <summary>
		/// UPnPを使うためのコンポーネントをインストールする（XPのみ）
		/// </summary>
		/// <returns>成功:true 失敗:false</returns>
		public bool InstallUPnPService()
		{
			WriteLog( "InstallUPnPService <== " );

			//  XPの場合、「ネットワークコンポーネント」を使う必要がある。
			bool bResult;
			if( OSversion == "XPSP2" || OSversion == "XPSP3" ){

				// UPnPを使うためのファイルをセットアップ
				string fname = Environment.GetEnvironmentVariable( "windir" );
				// LastIndexOf never equals Length, so a backslash is always appended. A windir
				// ending in "\" therefore gets a doubled separator.
				if( fname.LastIndexOf( '\\' ) != fname.Length ){ fname += '\\'; }
				fname += "network.srv"; //ネットワークコンポーネント

				System.Diagnostics.Process proc = new System.Diagnostics.Process();
				if( proc != null ){
					System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo();
	
					psi.FileName = "sysocmgr.exe";
					psi.Arguments = "/i:%windir%/inf/sysoc.inf /u:" + fname;
					psi.UseShellExecute = true;
					proc.StartInfo = psi;
					try{
						// This returns true once sysocmgr launches, without waiting for it or
						// checking its result.
						proc.Start();
						bResult = true;
						WriteLog( "InstallUPnPService ==> (true)" );
					}catch( Exception e ){
						bResult = false;
						WriteLog( "InstallUPnPService ==> (false), Exception:" + e.Message );
					}
				}else{
					bResult = false;
					WriteLog( "InstallUPnPService ==> (false), Can't create process." );
				}
			}else{
				// On non-XP systems this reports success without doing anything.
				bResult = true;
				WriteLog( "InstallUPnPService ==> (true), not XP!!" );
			}

			return( bResult );
		}
	}
}
