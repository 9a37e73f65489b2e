// Stand-in for Windows' UPnP COM interop assembly UPNPLib (upnp.dll): the device properties that
// TeldaTia.DeviceNode.SetInfo reads, and an asynchronous device finder that TeldaTia.DeviceManage
// drives. There is no UPnP network discovery here: the finder reads each description.xml (a UPnP
// device description) in the sub-folders of the folder named by the setting FRAMES_DIR, and calls
// back on a thread of its own through the callback interface that COM would ask for by its GUID.
using System;
using System.IO;
using System.Threading;
using System.Xml;

namespace UPNPLib
{
	public interface IUPnPDevice
	{
		string UniqueDeviceName { get; }
		string Description { get; }
		string FriendlyName { get; }
		string ManufacturerName { get; }
		string ManufacturerURL { get; }
		string ModelName { get; }
		string ModelNumber { get; }
		string ModelURL { get; }
		string PresentationURL { get; }
		string SerialNumber { get; }
		string Type { get; }
		string UPC { get; }
	}

	public class UPnPDevice : IUPnPDevice
	{
		private readonly XmlElement device;
		private readonly XmlNamespaceManager ns;

		public UPnPDevice( string descriptionFile )
		{
			XmlDocument doc = new XmlDocument();
			doc.Load( descriptionFile );
			ns = new XmlNamespaceManager( doc.NameTable );
			ns.AddNamespace( "d", "urn:schemas-upnp-org:device-1-0" );
			device = (XmlElement)doc.SelectSingleNode( "/d:root/d:device", ns );
		}

		// An element that the description lacks reads as null, as with a real device.
		private string Get( string name )
		{
			XmlNode node = device == null ? null : device.SelectSingleNode( "d:" + name, ns );
			return node == null ? null : node.InnerText.Trim();
		}

		public string UniqueDeviceName { get { return Get( "UDN" ); } }
		public string Description { get { return Get( "modelDescription" ); } }
		public string FriendlyName { get { return Get( "friendlyName" ); } }
		public string ManufacturerName { get { return Get( "manufacturer" ); } }
		public string ManufacturerURL { get { return Get( "manufacturerURL" ); } }
		public string ModelName { get { return Get( "modelName" ); } }
		public string ModelNumber { get { return Get( "modelNumber" ); } }
		public string ModelURL { get { return Get( "modelURL" ); } }
		public string PresentationURL { get { return Get( "presentationURL" ); } }
		public string SerialNumber { get { return Get( "serialNumber" ); } }
		public string Type { get { return Get( "deviceType" ); } }
		public string UPC { get { return Get( "UPC" ); } }
	}

	public interface UPnPDeviceFinder
	{
		int CreateAsyncFind( string bstrTypeURI, int dwFlags, object punkDeviceFinderCallback );
		void StartAsyncFind( int lFindData );
	}

	public class UPnPDeviceFinderClass : UPnPDeviceFinder
	{
		// The IID of IUPnPDeviceFinderCallback.
		private static readonly Guid CallbackIID = new Guid( "415A984A-88B3-49F3-92AF-0508BEDF0D6C" );
		private static int lastFind = 0;
		private string strType;
		private object callback;
		private Type callbackType;

		public int CreateAsyncFind( string bstrTypeURI, int dwFlags, object punkDeviceFinderCallback )
		{
			foreach( Type t in punkDeviceFinderCallback.GetType().GetInterfaces() ){
				if( t.GUID == CallbackIID )
					callbackType = t;
			}
			if( callbackType == null )
				throw new InvalidCastException( "The callback does not implement IUPnPDeviceFinderCallback." );
			strType = bstrTypeURI;
			callback = punkDeviceFinderCallback;
			return Interlocked.Increment( ref lastFind );
		}

		public void StartAsyncFind( int lFindData )
		{
			Thread thread = new Thread( () => Find( lFindData ) );
			thread.IsBackground = true;
			thread.Start();
		}

		private void Find( int lFindData )
		{
			string dir = Environment.GetEnvironmentVariable( "FRAMES_DIR" );
			if( !string.IsNullOrEmpty( dir ) && Directory.Exists( dir ) ){
				foreach( string frame in Directory.GetDirectories( dir ) ){
					string file = Path.Combine( frame, "description.xml" );
					if( !File.Exists( file ) )
						continue;
					UPnPDevice device = new UPnPDevice( file );
					if( device.Type == strType )
						callbackType.GetMethod( "DeviceAdded" ).Invoke( callback, new object[] { lFindData, device } );
				}
			}
			callbackType.GetMethod( "SearchComplete" ).Invoke( callback, new object[] { lFindData } );
		}
	}
}
