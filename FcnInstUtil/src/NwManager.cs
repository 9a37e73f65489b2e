using System;
using System.IO;

namespace FcnInstUtil
{
	/// <summary>
	/// ネットワークを管理するクラス
	/// </summary>
	public class NwManager : FcnInstUtil_base
	{
		public bool LANconnected;
		public bool InternetConnected;

		public NwManager()
		{
		}

		/// <summary>
		/// Returns false only when the Vista manager can't be created. Other OSes report both flags
		/// as false yet still return true.
		/// </summary>
		public bool GetNetworkStatus()
		{
			if( OSversion == "Vista" ){
				NETWORKLIST.NetworkListManager mgr = new NETWORKLIST.NetworkListManagerClass();
				if( mgr != null ){
					// 現在ネットワーク接続の確認をした後、にネットワーク接続の情報を得る。
					mgr.GetConnectivity();
					LANconnected = mgr.IsConnected;
					InternetConnected = mgr.IsConnectedToInternet;
				}else{
					return( false );
				}
			}else if( OSversion == "XPSP2" || OSversion == "XPSP3" ){
				LANconnected = System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable();
				InternetConnected = IsInternetConnected();
			}else{
				LANconnected = false;
				InternetConnected = false;
			}

			return( true );
		}

		public bool SetPrivateNetwork()
		{
			WriteLog( "SetPrivateNetwork <== " );

			if( OSversion == "Vista" ){
				NETWORKLIST.NetworkListManager mgr = new NETWORKLIST.NetworkListManagerClass();
				if( mgr != null ){
					// Only the first connected network that accepts the change gets set. The method
					// returns before any later network is visited.
					foreach( NETWORKLIST.INetwork net in mgr.GetNetworks( NETWORKLIST.NLM_ENUM_NETWORK.NLM_ENUM_NETWORK_ALL ) ){
						if( net != null ){
							// A disconnected network is only reported, and the next one is tried.
							if( net.GetConnectivity() == NETWORKLIST.NLM_CONNECTIVITY.NLM_CONNECTIVITY_DISCONNECTED ){
								Console.WriteLine( "Failure: is DISCONNECTED, no need to be changed!!!" );
							}else if( net.GetCategory() == NETWORKLIST.NLM_NETWORK_CATEGORY.NLM_NETWORK_CATEGORY_DOMAIN_AUTHENTICATED ){
								Console.WriteLine( "Failure: DOMAIN network can not be changed!!!" );
							}else{
								// ネットワークプロファイルを「プライベート」に設定する
								try{
									net.SetCategory( NETWORKLIST.NLM_NETWORK_CATEGORY.NLM_NETWORK_CATEGORY_PRIVATE );
									// 結果の確認
									WriteLog( "SetPrivateNetwork ==> (true)" );
									return( true );
								}catch( Exception e ){
									Console.WriteLine( "Failure: " + e.Message );
									WriteLog( net.GetName() + "Exception:" + e.Message );
								}
							}
						}else{
							WriteLog( "net object is null!!" );
						}
					}
				}
				// This message is written even when the manager was created but no network could
				// be changed.
				WriteLog( "SetPrivateNetwork ==> (false), Can't create NetworkListManager." );
				return( false );
			}else{
				WriteLog( "SetPrivateNetwork ==> (false), not Vista !!" );
				// Non-Vista systems return true, as there is no category to set.
				return( true );
			}
		}


		/// <summary>
		/// Three hosts are tried in turn and the first 200 OK stops the search. Redirects are
		/// followed by default, so a final 200 also counts. Any exception, including a non-2xx
		/// status thrown by GetResponse, makes the whole result false without trying the remaining
		/// hosts.
		/// </summary>
		private bool IsInternetConnected()
		{ 
		    bool retVal = false; 
		        System.Net.HttpWebRequest webReq = null; 
		        System.Net.HttpWebResponse webRes = null; 

		    try{ 
		        // Googleに接続トライー 
		        webReq = (System.Net.HttpWebRequest)System.Net.HttpWebRequest.Create("http://www.google.com"); 
		        webRes = (System.Net.HttpWebResponse)webReq.GetResponse(); 

		        if (webRes.StatusCode == System.Net.HttpStatusCode.OK){ 
		            retVal = true; 
		        }
		        webRes.GetResponseStream().Close(); 

		        if( !retVal )
		        {
			        // Yahooに接続トライー 
			        webReq = (System.Net.HttpWebRequest)System.Net.HttpWebRequest.Create("http://www.yahoo.com"); 
			        webRes = (System.Net.HttpWebResponse)webReq.GetResponse(); 

			        if (webRes.StatusCode == System.Net.HttpStatusCode.OK){ 
			            retVal = true; 
			        }
			        webRes.GetResponseStream().Close(); 
				}

				if( !retVal ){
			        // HPに接続トライー 
			        webReq = (System.Net.HttpWebRequest)System.Net.HttpWebRequest.Create("http://www.hp.com"); 
			        webRes = (System.Net.HttpWebResponse)webReq.GetResponse(); 

			        if (webRes.StatusCode == System.Net.HttpStatusCode.OK){ 
			            retVal = true; 
			        }
			        webRes.GetResponseStream().Close(); 
				}

		    }catch (Exception ex){ 
		        retVal = false; 
		        ex.ToString(); 
		    }finally{ 
		        webReq = null; 
		        webRes = null; 
		    } 
		    return retVal; 
		} 

	}
}
