using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using UPNPLib;
using Org.Mentalis.Files;

namespace TeldaTia
{
	/// <summary>
	/// Finds the frames on the network and drives one DeviceNode for each: the frames' answers from
	/// BellalioSoap are handed to their nodes, and each node's Execute is run, on one thread.
	/// </summary>
	public class DeviceManage : IUPnPDeviceFinderCallback
	{
		/// <summary>
		/// Returns 1 while an event was taken; TakeEvents calls it until any other value, draining
		/// every pending answer on each pass.
		/// </summary>
		[DllImport("BellalioSoap.dll")]
		public static extern int SoapC_GetEvent( out int command, StringBuilder id, int idLen, out int rc, out int result, out ulong value1, out ulong value2 );

		//	The UPnP device type of the frames
		public const string DeviceType = "urn:schemas-upnp-org:device:PhotoFrame:1";
		//	Seconds between the space info requests of a locked device
		private const double SpaceInfoInterval = 3;

		private IntPtr pMainWnd;
		private string strIniPath;
		private IniReader Conf;
		private ArrayList alDevices = new ArrayList();
		private Hashtable htSpaceInfoTime = new Hashtable();
		private UPnPDeviceFinder finder = new UPnPDeviceFinderClass();
		private Thread threadSoap = null;
		/// <summary>
		/// Volatile so SoapThread's loop sees the false written by SetSoapEnable from another
		/// thread.
		/// </summary>
		private volatile bool bSoapEnable = false;

		public DeviceManage(IntPtr hWnd)
		{
			pMainWnd = hWnd;
			// The list of frames is kept beside httpsvr.ini, in the current directory.
			strIniPath = Path.Combine(Directory.GetCurrentDirectory(), "DeviceManage.ini");
			Conf = new IniReader(strIniPath);
			Conf.Section = "Devices";
		}

		/// <summary>
		/// Repeating the current state does nothing. Disabling blocks until the running pass and
		/// its 100 ms sleep end, so it must not be called from SoapThread itself, whose Join would
		/// never return.
		/// </summary>
		public void SetSoapEnable(bool bEnable)
		{
			if(bEnable && threadSoap == null)
			{
				bSoapEnable = true;
				threadSoap = new Thread(new ThreadStart(SoapThread));
				threadSoap.Name = "DeviceManage";
				threadSoap.IsBackground = true;
				threadSoap.Start();
			}
			else if(!bEnable && threadSoap != null)
			{
				bSoapEnable = false;
				threadSoap.Join();
				threadSoap = null;
			}
		}

		private void SoapThread()
		{
			while(bSoapEnable)
			{
				TakeEvents();
				// A snapshot is walked, so DeviceAdded can add nodes during a pass; a new node is
				// picked up on the next one.
				foreach(DeviceNode dev in Devices())
				{
					if(dev.IsGuiLock())
					{
						// Asked when the lock is granted and every few seconds after; each answer
						// keeps the lock window of Execute open.
						object last = htSpaceInfoTime[dev];
						if(last == null || (DateTime.UtcNow - (DateTime)last).TotalSeconds >= SpaceInfoInterval)
						{
							htSpaceInfoTime[dev] = DateTime.UtcNow;
							dev.GetSpaceInfo();
						}
					}
					else
						htSpaceInfoTime.Remove(dev);
					dev.Execute();
				}
				Thread.Sleep(100);
			}
		}

		private void TakeEvents()
		{
			int command, rc, result;
			ulong value1, value2;
			// One buffer serves every event; its capacity tells the native side how much room the
			// id has.
			StringBuilder id = new StringBuilder(256);
			while(1 == SoapC_GetEvent(out command, id, id.Capacity, out rc, out result, out value1, out value2))
			{
				DeviceNode dev = FindDevice(id.ToString());
				// Answers for ids not in the list are dropped.
				if(dev == null)
					continue;
				if((int)DeviceCommand.GET_SPACE_INFO == command)
				{
					// A failed space request keeps the old figures and does not refresh the lock
					// time.
					if(rc == 0)
					{
						dev.SetSpaceInfo(value1, value2);
						dev.UpdateGuiLockTimeSample();
					}
				}
				else if((int)DeviceCommand.TX_STATUS == command)
				{
					DownloadItem di = dev.GetDownloadItem();
					if(di != null)
					{
						di.nTxStatus = result;
						// value1 is the byte count sent so far for the head item, and only growth
						// is added. Reports of 1000 then 2500 add 1000 and 1500 to
						// ulDownloadBytes; a repeat or a smaller number adds nothing.
						if(value1 > di.ulTxBytes)
						{
							dev.ulDownloadBytes += value1 - di.ulTxBytes;
							di.ulTxBytes = value1;
						}
					}
					// Any transfer report refreshes the lock time, even with an empty queue.
					dev.UpdateGuiLockTimeSample();
				}
				else
					dev.CommandHandle(command, rc, result);
			}
		}

		private DeviceNode[] Devices()
		{
			lock(alDevices)
				return (DeviceNode[])alDevices.ToArray(typeof(DeviceNode));
		}

		private DeviceNode FindDevice(string udn)
		{
			foreach(DeviceNode dev in Devices())
				if(dev.strUDN == udn)
					return dev;
			return null;
		}

		public bool Load()
		{
			// A missing or zero Count loads nothing, but the search still starts.
			int num = Conf.ReadInteger("Count", 0);
			for(int i = 0; i < num; i++)
			{
				string udn = Conf.ReadString("Device" + i.ToString());
				// Empty entries and ids already listed are skipped.
				if(udn.Length == 0 || FindDevice(udn) != null)
					continue;
				DeviceNode dev = new DeviceNode(pMainWnd, strIniPath, udn);
				dev.ReadSettings();
				//	Not seen until the search finds it
				dev.Status = DeviceInfo.DeviceStatus.Disconnect;
				lock(alDevices)
					alDevices.Add(dev);
			}
			Research();
			return true;
		}

		public bool Unload()
		{
			SetSoapEnable(false);
			DeviceNode[] devices = Devices();
			// Entries beyond the new Count from an older save stay in the file; Load never reads
			// past Count.
			Conf.Write("Count", devices.Length.ToString());
			for(int i = 0; i < devices.Length; i++)
			{
				Conf.Write("Device" + i.ToString(), devices[i].strUDN);
				devices[i].WriteSettings();
			}
			return true;
		}

		public void Research()
		{
			// Cleared first so SearchComplete can mark every node this search does not report as
			// disconnected.
			foreach(DeviceNode dev in Devices())
				dev.bSearched = false;
			finder.StartAsyncFind(finder.CreateAsyncFind(DeviceType, 0, this));
		}

		public DeviceNode GetActiveDevice()
		{
			foreach(DeviceNode dev in Devices())
				if(dev.IsActive())
					return dev;
			return null;
		}

		public int GetDeviceNum()
		{
			lock(alDevices)
				return alDevices.Count;
		}

		public DeviceNode GetDevice(int index)
		{
			lock(alDevices)
				return (DeviceNode)alDevices[index];
		}

		public Int32 DeviceAdded(Int32 lFindData, IUPnPDevice pDevice)
		{
			lock(alDevices)
			{
				// FindDevice takes the same lock again; Monitor locks are reentrant, so the nested
				// lock on this thread does not block.
				DeviceNode dev = FindDevice(pDevice.UniqueDeviceName);
				if(dev == null)
				{
					dev = new DeviceNode(pMainWnd, strIniPath, pDevice.UniqueDeviceName);
					alDevices.Add(dev);
				}
				dev.SetInfo((UPnPDevice)pDevice);
				dev.bSearched = true;
				dev.Status = DeviceInfo.DeviceStatus.Connect;
			}
			return 0;
		}

		/// <summary>
		/// Removed devices stay in the list, marked Disconnect, keeping their queue and settings.
		/// </summary>
		public Int32 DeviceRemoved(Int32 lFindData, String bstrUDN)
		{
			DeviceNode dev = FindDevice(bstrUDN);
			if(dev != null)
				dev.Status = DeviceInfo.DeviceStatus.Disconnect;
			return 0;
		}

		public Int32 SearchComplete(Int32 lFindData)
		{
			foreach(DeviceNode dev in Devices())
				if(!dev.bSearched)
					dev.Status = DeviceInfo.DeviceStatus.Disconnect;
			return 0;
		}
	}
}
