// Stand-in for the Windows Firewall COM interop assembly NetFwTypeLib (hnetcfg.dll).
// Declarations only: the interfaces and enums that FcnInstUtil.FwManager names, with just the
// members it calls. Mono has no COM activation, so nothing here is ever created.
namespace NetFwTypeLib
{
	public enum NET_FW_PROFILE_TYPE2_ { NET_FW_PROFILE2_PRIVATE = 2 }
	public enum NET_FW_IP_PROTOCOL_ { NET_FW_IP_PROTOCOL_TCP = 6, NET_FW_IP_PROTOCOL_UDP = 17 }
	public enum NET_FW_ACTION_ { NET_FW_ACTION_ALLOW = 1 }
	public enum NET_FW_SERVICE_TYPE_ { NET_FW_SERVICE_UPNP = 1 }
	public enum NET_FW_SCOPE_ { NET_FW_SCOPE_ALL = 0, NET_FW_SCOPE_LOCAL_SUBNET = 1 }

	public interface INetFwMgr
	{
		INetFwPolicy LocalPolicy { get; }
	}

	public interface INetFwPolicy
	{
		INetFwProfile CurrentProfile { get; }
	}

	public interface INetFwProfile
	{
		bool FirewallEnabled { get; set; }
		INetFwAuthorizedApplications AuthorizedApplications { get; }
		INetFwServices Services { get; }
	}

	public interface INetFwPolicy2
	{
		void set_FirewallEnabled( NET_FW_PROFILE_TYPE2_ profileType, bool enabled );
		INetFwRules Rules { get; }
	}

	public interface INetFwRules
	{
		void Add( INetFwRule rule );
		void Remove( string name );
	}

	public interface INetFwRule
	{
		string ApplicationName { get; set; }
		string Name { get; set; }
		string Description { get; set; }
		int Protocol { get; set; }
		int Profiles { get; set; }
		NET_FW_ACTION_ Action { get; set; }
		bool Enabled { get; set; }
	}

	public interface INetFwAuthorizedApplications
	{
		void Add( INetFwAuthorizedApplication app );
		void Remove( string imageFileName );
	}

	public interface INetFwAuthorizedApplication
	{
		string Name { get; set; }
		string ProcessImageFileName { get; set; }
		bool Enabled { get; set; }
	}

	public interface INetFwServices
	{
		INetFwService Item( NET_FW_SERVICE_TYPE_ svcType );
	}

	public interface INetFwService
	{
		bool Enabled { get; set; }
		NET_FW_SCOPE_ Scope { get; set; }
	}
}
