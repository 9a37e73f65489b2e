using System;

namespace FcnInstUtil
{
	/// <summary>
	/// ファイアウォール操作用クラス
	/// </summary>
	public class FwManager : FcnInstUtil_base
	{
		private NetFwTypeLib.INetFwMgr NetFwMgr;
		private NetFwTypeLib.INetFwProfile NetFwProfile;

		/// <summary>
		/// The XP profile is fetched here for every OS, so a failure to create HNetCfg.FwMgr throws
		/// from the constructor even on Vista.
		/// </summary>
		public FwManager()
		{
			// ファイアウォールマネージャーを作る。
			Type objectType = Type.GetTypeFromProgID( "HNetCfg.FwMgr" );
			object obj = Activator.CreateInstance( objectType );
			NetFwMgr = (NetFwTypeLib.INetFwMgr)obj;
			NetFwProfile = NetFwMgr.LocalPolicy.CurrentProfile;
		}


		public void SetEnable( bool bEnable )
		{
			// On Vista only the private profile is switched; domain and public are left as they
			// are.
			if( OSversion == "Vista" ){

				// WindowsVistaファイアウォールの操作
				try
				{
					NetFwTypeLib.INetFwPolicy2 netFwPolicy2 = (NetFwTypeLib.INetFwPolicy2)Activator.CreateInstance( Type.GetTypeFromProgID( "HNetCfg.FwPolicy2" ) );
					if( netFwPolicy2 != null)
					{
						// WindowsファイアウォールをON/OFFする
						netFwPolicy2.set_FirewallEnabled( NetFwTypeLib.NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_PRIVATE, bEnable );
					}
				}
				catch ( Exception  eMsg )
				{
					Console.WriteLine( eMsg.Message );
				}

			}

			if( OSversion == "XPSP2" || OSversion == "XPSP3" ){

				// WindowsXPSP2ファイアウォールのon/off操作
				try
				{
					NetFwProfile.FirewallEnabled = bEnable;
				}
				catch ( Exception  eMsg )
				{
					Console.WriteLine( eMsg.Message );
				}

			}
		}

		/// <summary>
		/// On Vista two rules, one TCP and one UDP, share discriptionName as Name.
		/// RemoveApplication relies on that shared name.
		/// </summary>
		public bool AddApplication( string fileName, string discriptionName )
		{

			if( OSversion == "Vista" ){

				Type FWRule = Type.GetTypeFromProgID( "HNetCfg.FWRule" );
				Type FwPolicy2 = Type.GetTypeFromProgID("HNetCfg.FwPolicy2");

				// A missing COM class is reported as false rather than an exception.
				if( FWRule == null || FwPolicy2 == null ){
					return false;
				}

				// WindowsVistaファイアウォールで、指定した実行ファイル(.exe)を登録する。
				try
				{
					NetFwTypeLib.INetFwPolicy2 _policy = (NetFwTypeLib.INetFwPolicy2)Activator.CreateInstance( FwPolicy2 );
					if( _policy != null )
					{
						NetFwTypeLib.INetFwRule RuleTcp = (NetFwTypeLib.INetFwRule)Activator.CreateInstance(FWRule);

						RuleTcp.ApplicationName = fileName;
						RuleTcp.Name = discriptionName;
						RuleTcp.Description = discriptionName;
						RuleTcp.Protocol = (int)NetFwTypeLib.NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP;
						RuleTcp.Profiles = (int)NetFwTypeLib.NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_PRIVATE;
						RuleTcp.Action = NetFwTypeLib.NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
						RuleTcp.Enabled = true;

						// Adding again with the same name adds further rules; nothing here checks
						// for an existing one.
						_policy.Rules.Add(RuleTcp);

						NetFwTypeLib.INetFwRule RuleUdp = (NetFwTypeLib.INetFwRule)Activator.CreateInstance(FWRule);

						RuleUdp.ApplicationName = fileName;
						RuleUdp.Name = discriptionName;
						RuleUdp.Description = discriptionName;
						RuleUdp.Protocol = (int)NetFwTypeLib.NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_UDP;
						RuleUdp.Profiles = (int)NetFwTypeLib.NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_PRIVATE;
						RuleUdp.Action = NetFwTypeLib.NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
						RuleUdp.Enabled = true;

						_policy.Rules.Add(RuleUdp);

						// If the rule adds throw, control falls through to the XP check, which
						// fails on Vista, so the result is false.
						return true;
					}
				}
				catch ( Exception  eMsg )
				{
					Console.WriteLine( eMsg.Message );
				}

			}

			// An "XPSP1" or "Unknown" OS takes no branch and gets false.
			if( OSversion == "XPSP2" || OSversion == "XPSP3" ){

				// WindowsXPSP2ファイアウォールで、指定した実行ファイル(.exe)を登録する。
				try
				{
					NetFwTypeLib.INetFwAuthorizedApplication netAuthApp =
						(NetFwTypeLib.INetFwAuthorizedApplication)Activator.CreateInstance( Type.GetTypeFromProgID( "HNetCfg.FwAuthorizedApplication" ) );
					netAuthApp.Name = discriptionName;
					netAuthApp.ProcessImageFileName = fileName;
					netAuthApp.Enabled = true;
					NetFwProfile.AuthorizedApplications.Add( netAuthApp );
					return true;
				}
				catch ( Exception  eMsg )
				{
					Console.WriteLine( eMsg.Message );
				}

			}

			return false;
		}


		/// <summary>
		/// On XP, AuthorizedApplications.Remove takes the image file path, while on Vista
		/// Rules.Remove takes the rule name. Callers must pass the value that fits the OS.
		/// </summary>
		public bool RemoveApplication( string discriptionName )
		{

			if( OSversion == "Vista" ){

				// WindowsVistaファイアウォールで登録した実行ファイル(.exe)を、解除する。
				try
				{
					NetFwTypeLib.INetFwPolicy2 policy = (NetFwTypeLib.INetFwPolicy2)Activator.CreateInstance( Type.GetTypeFromProgID("HNetCfg.FwPolicy2") );
					if( policy != null )
					{
						// The call is made twice, once for each of the two same-named rules that
						// AddApplication created (TCP and UDP). A single call would leave one of
						// them in place.
						policy.Rules.Remove( discriptionName );
						policy.Rules.Remove( discriptionName );
						return true;
					}
				}
				catch ( Exception  eMsg )
				{
					Console.WriteLine( eMsg.Message );
				}

			}

			if( OSversion == "XPSP2" || OSversion == "XPSP3" ){

				// WindowsXPSP2ファイアウォールで登録した実行ファイル(.exe)を、解除する。
				try
				{
					NetFwProfile.AuthorizedApplications.Remove( discriptionName );
					return true;
				}
				catch ( Exception  eMsg )
				{
					Console.WriteLine( eMsg.Message );
				}

			}

			return false;
		}

		/// <summary>
		/// This uses the XP profile's service list for any OS. UPnP is opened to the local subnet
		/// only.
		/// </summary>
		public bool SetUPnPEnable( bool bEnable )
		{
			// WidowsXPSP2(ファイアウォール)のUPnP設定:「UPnPフレームワーク」On/Off）
			try
			{
				NetFwTypeLib.INetFwServices services = NetFwProfile.Services;
				services.Item(NetFwTypeLib.NET_FW_SERVICE_TYPE_.NET_FW_SERVICE_UPNP).Enabled = bEnable;
				services.Item(NetFwTypeLib.NET_FW_SERVICE_TYPE_.NET_FW_SERVICE_UPNP).Scope = NetFwTypeLib.NET_FW_SCOPE_.NET_FW_SCOPE_LOCAL_SUBNET;

				return true;
			}
			catch ( Exception  eMsg )
			{
				Console.WriteLine( eMsg.Message );
			}

			return false;
		}

		/// <summary>
		/// Always returns true. Registry writes only happen on Vista, and a failure there throws
		/// instead of returning false.
		/// </summary>
		public bool AddSSDPService()
		{
/************************************************************
 * Vistaの場合は、レジストリに直接書き込む。
 * 
 * 「HKLM\SYSTEM\CurrentControlSet\Services\SharedAccess\Parameters\FirewallPolicy\FirewallRules」
 * に新規に作成する。
 * 
 ************************************************************/

			if( OSversion == "Vista" ){

				string keyName;
				string keyValue;

				keyName = "WPDMTP-SSDPSrv-In-UDP";
				// The value is the firewall's own pipe-separated rule format. Active=FALSE stores
				// the rule switched off.
				keyValue = "v2.0|Action=Allow|Active=FALSE|Dir=In|Protocol=17|Profile=Domain|Profile=Private|Profile=Public|LPort=1900|RA4=LocalSubnet|RA6=LocalSubnet|App=%SystemRoot%\\system32\\svchost.exe|Svc=Ssdpsrv|Name=@FirewallAPI.dll,-30507|Desc=@FirewallAPI.dll,-30510|EmbedCtxt=@FirewallAPI.dll,-30502|Edge=FALSE|";
				setFirewallRegistryKey( keyName, keyValue );

				keyName = "WPDMTP-SSDPSrv-Out-UDP";
				keyValue = "v2.0|Action=Allow|Active=FALSE|Dir=Out|Protocol=17|Profile=Domain|Profile=Private|Profile=Public|RPort=1900|RA4=LocalSubnet|RA6=LocalSubnet|App=%SystemRoot%\\system32\\svchost.exe|Svc=Ssdpsrv|Name=@FirewallAPI.dll,-30511|Desc=@FirewallAPI.dll,-30514|EmbedCtxt=@FirewallAPI.dll,-30502|Edge=FALSE|";
				setFirewallRegistryKey( keyName, keyValue );


				// NetworkDiscoveryの既定の設定。Domain に対して、受信・送信ともに無効になっているので有効にする
				// 送受信
				keyName = "NETDIS-SSDPSrv-In-UDP";
				// Unlike the rules around it, this one uses literal text for Name and Desc.
				keyValue = "v2.0|Action=Allow|Active=FALSE|Dir=In|Protocol=17|Profile=Domain|LPort=1900|RA4=LocalSubnet|RA6=LocalSubnet|App=%SystemRoot%\\system32\\svchost.exe|Svc=Ssdpsrv|Name=Network Discovery (SSDP-In)|Desc=Inbound rule for Network Discovery to allow use of the Simple Service Discovery Protocol. [UDP 1900]|EmbedCtxt=@FirewallAPI.dll,-32752|Edge=FALSE|";
				setFirewallRegistryKey( keyName, keyValue );

				// The "-Active" variants are the only rules here stored with Active=TRUE, and only
				// for the Private profile. This matches SetPrivateNetwork moving the network to
				// private.
				keyName = "NETDIS-SSDPSrv-In-UDP-Active";
				keyValue = "v2.0|Action=Allow|Active=TRUE|Dir=In|Protocol=17|Profile=Private|LPort=1900|RA4=LocalSubnet|RA6=LocalSubnet|App=%SystemRoot%\\system32\\svchost.exe|Svc=Ssdpsrv|Name=@FirewallAPI.dll,-32753|Desc=@FirewallAPI.dll,-32756|EmbedCtxt=@FirewallAPI.dll,-32752|Edge=FALSE|";
				setFirewallRegistryKey( keyName, keyValue );


				keyName = "NETDIS-SSDPSrv-Out-UDP";
				keyValue = "v2.0|Action=Allow|Active=FALSE|Dir=Out|Protocol=17|Profile=Domain|RPort=1900|RA4=LocalSubnet|RA6=LocalSubnet|App=%SystemRoot%\\system32\\svchost.exe|Svc=Ssdpsrv|Name=Network Discovery (SSDP-Out)|Desc=Outbound rule for Network Discovery to allow use of the Simple Service Discovery Protocol. [UDP 1900]|EmbedCtxt=@FirewallAPI.dll,-32752|Edge=FALSE|";
				setFirewallRegistryKey( keyName, keyValue );

				keyName = "NETDIS-SSDPSrv-Out-UDP-Active";
				keyValue = "v2.0|Action=Allow|Active=TRUE|Dir=Out|Protocol=17|Profile=Private|RPort=1900|RA4=LocalSubnet|RA6=LocalSubnet|App=%SystemRoot%\\system32\\svchost.exe|Svc=Ssdpsrv|Name=@FirewallAPI.dll,-32757|Desc=@FirewallAPI.dll,-32760|EmbedCtxt=@FirewallAPI.dll,-32752|Edge=FALSE|";
				setFirewallRegistryKey( keyName, keyValue );

			}

			return true;
		}

		// レジストリに規則を追加する
		private void setFirewallRegistryKey( string keyName, object keyValue ){
			string path = @"SYSTEM\CurrentControlSet\Services\SharedAccess\Parameters\FirewallPolicy\FirewallRules";

			// シェア設定用レジストリに規則を追加する
			Microsoft.Win32.RegistryKey regkey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey( path );

			// The subkey was already opened on the previous call; this second CreateSubKey result
			// is closed at once.
			Microsoft.Win32.RegistryKey reg = Microsoft.Win32.Registry.LocalMachine;
			reg.CreateSubKey( path ).Close();

			regkey.SetValue( keyName, keyValue );
			regkey.Flush();

			regkey.Close();
			return;
		}

	}
}
