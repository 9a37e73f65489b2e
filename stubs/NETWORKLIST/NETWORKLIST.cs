// Stand-in for the Windows Network List Manager COM interop assembly NETWORKLIST (netprofm.dll).
// Only the types FcnInstUtil.NwManager names. NetworkListManagerClass lists one network per running
// non-loopback interface of this machine, with its connectivity read from
// System.Net.NetworkInformation; categories are kept in memory for as long as the process runs.
using System.Collections;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace NETWORKLIST
{
	public enum NLM_ENUM_NETWORK { NLM_ENUM_NETWORK_ALL = 3 }

	[System.Flags]
	public enum NLM_CONNECTIVITY
	{
		NLM_CONNECTIVITY_DISCONNECTED = 0,
		NLM_CONNECTIVITY_IPV4_LOCALNETWORK = 0x20,
		NLM_CONNECTIVITY_IPV4_INTERNET = 0x40,
		NLM_CONNECTIVITY_IPV6_LOCALNETWORK = 0x200,
		NLM_CONNECTIVITY_IPV6_INTERNET = 0x400,
	}

	public enum NLM_NETWORK_CATEGORY { NLM_NETWORK_CATEGORY_PUBLIC = 0, NLM_NETWORK_CATEGORY_PRIVATE = 1, NLM_NETWORK_CATEGORY_DOMAIN_AUTHENTICATED = 2 }

	public interface INetwork
	{
		NLM_CONNECTIVITY GetConnectivity();
		NLM_NETWORK_CATEGORY GetCategory();
		void SetCategory( NLM_NETWORK_CATEGORY category );
		string GetName();
	}

	public interface NetworkListManager
	{
		NLM_CONNECTIVITY GetConnectivity();
		bool IsConnected { get; }
		bool IsConnectedToInternet { get; }
		IEnumerable GetNetworks( NLM_ENUM_NETWORK flags );
	}

	public class NetworkListManagerClass : NetworkListManager
	{
		private static readonly Dictionary<string, NLM_NETWORK_CATEGORY> categories = new Dictionary<string, NLM_NETWORK_CATEGORY>();

		private class Network : INetwork
		{
			private readonly NetworkInterface nic;

			public Network( NetworkInterface nic )
			{
				this.nic = nic;
			}

			public NLM_CONNECTIVITY GetConnectivity()
			{
				NLM_CONNECTIVITY c = NLM_CONNECTIVITY.NLM_CONNECTIVITY_DISCONNECTED;
				IPInterfaceProperties props = nic.GetIPProperties();
				foreach( UnicastIPAddressInformation a in props.UnicastAddresses ){
					c |= a.Address.AddressFamily == AddressFamily.InterNetwork ? NLM_CONNECTIVITY.NLM_CONNECTIVITY_IPV4_LOCALNETWORK : NLM_CONNECTIVITY.NLM_CONNECTIVITY_IPV6_LOCALNETWORK;
				}
				// A gateway is the way out of the local network.
				foreach( GatewayIPAddressInformation g in props.GatewayAddresses ){
					c |= g.Address.AddressFamily == AddressFamily.InterNetwork ? NLM_CONNECTIVITY.NLM_CONNECTIVITY_IPV4_INTERNET : NLM_CONNECTIVITY.NLM_CONNECTIVITY_IPV6_INTERNET;
				}
				return c;
			}

			public NLM_NETWORK_CATEGORY GetCategory()
			{
				lock( categories ){
					NLM_NETWORK_CATEGORY category;
					return categories.TryGetValue( nic.Id, out category ) ? category : NLM_NETWORK_CATEGORY.NLM_NETWORK_CATEGORY_PUBLIC;
				}
			}

			public void SetCategory( NLM_NETWORK_CATEGORY category )
			{
				lock( categories ){
					categories[nic.Id] = category;
				}
			}

			public string GetName()
			{
				return nic.Name;
			}
		}

		private List<INetwork> Networks()
		{
			List<INetwork> list = new List<INetwork>();
			foreach( NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces() ){
				if( nic.OperationalStatus == OperationalStatus.Up && nic.NetworkInterfaceType != NetworkInterfaceType.Loopback ){
					list.Add( new Network( nic ) );
				}
			}
			return list;
		}

		public NLM_CONNECTIVITY GetConnectivity()
		{
			NLM_CONNECTIVITY c = NLM_CONNECTIVITY.NLM_CONNECTIVITY_DISCONNECTED;
			foreach( INetwork net in Networks() ){
				c |= net.GetConnectivity();
			}
			return c;
		}

		public bool IsConnected
		{
			get { return GetConnectivity() != NLM_CONNECTIVITY.NLM_CONNECTIVITY_DISCONNECTED; }
		}

		public bool IsConnectedToInternet
		{
			get { return ( GetConnectivity() & ( NLM_CONNECTIVITY.NLM_CONNECTIVITY_IPV4_INTERNET | NLM_CONNECTIVITY.NLM_CONNECTIVITY_IPV6_INTERNET ) ) != 0; }
		}

		// NwManager asks only for all networks.
		public IEnumerable GetNetworks( NLM_ENUM_NETWORK flags )
		{
			return Networks();
		}
	}
}
