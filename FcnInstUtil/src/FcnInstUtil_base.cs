using System;
using System.IO;
using System.Net.NetworkInformation;

namespace FcnInstUtil
{
	public class FcnInstUtil_base
	{
		protected int is32or64;
		private StreamWriter swLog;
		private bool bLog;
		protected string OSversion = "";

		public FcnInstUtil_base()
		{
			GetOSVersion();
		}

		public void GetOSVersion()
		{
			// OS バージョンを取得する
			OSversion = "Unknown";
			//OSパラメータの確認
			OperatingSystem os = System.Environment.OSVersion;
			// Only Windows NT 5.1 is treated as XP. Any other NT 5.x, and anything not matching
			// here or Major 6, stays "Unknown", so every OS-gated branch elsewhere does nothing.
			if( os.Platform == System.PlatformID.Win32NT && os.Version.Major == 5 && os.Version.Minor == 1 ){
				//OSパラメータによるWindowsXPの確認
				if( os.ServicePack == "Service Pack 2" ){
					OSversion = "XPSP2";
				}else if( os.ServicePack == "Service Pack 3" ){
					OSversion = "XPSP3";
				}else{
					OSversion = "XPSP1";
				}
			}else if( os.Version.Major == 6 ){
				OSversion = "Vista";
			}

			/* 32bit or 64bit */
			if( System.IntPtr.Size == 8 ){
				is32or64 = 64;
			}else if( System.IntPtr.Size == 4 ){
				is32or64 = 32;
			}
		}

		/// <summary>
		/// Returns false if the file can't be created, and logging stays off. Each instance has its
		/// own writer, so a log started on one manager does not log the others.
		/// </summary>
		public bool StartLog( string filepath )
		{
			try
			{
				//信クラスのインスタンスを作成。
				swLog = new StreamWriter( filepath );
				//バイバイされる時に、flushメソッドがコールされるように設定する。
				swLog.AutoFlush = true;
				bLog = true;
				//信ストリームに書き込む。
				swLog.WriteLine( "OS : " + OSversion );
			}
			catch
			{
				bLog = false;
			}
			return bLog;
		}

		public void StopLog()
		{
			if( bLog )
			{
				//信クラスのバイバイ
				swLog.Close();
				bLog = false;
			}
		}

		protected void WriteLog( string strMsg )
		{
			if( bLog )
			{
				swLog.WriteLine( strMsg );
			}
		}

	}
}
