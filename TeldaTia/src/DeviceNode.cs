/*
 * Copies media files and playlists from the PC to a UPnP device and reads or writes the device's
 * user properties, all through native SOAP calls. SetFileList starts a thread that sizes the
 * selection, checks it against the device's free space, opens a transmit session and fills a queue
 * of DownloadItem entries. Each Execute call, while the GUI lock is held, either sends the head
 * item or lets UploadStatusHandle advance it using results that CommandHandle stores. Finished
 * items are removed from the head, and the session is closed once the queue is empty. Property
 * reads and writes and the P_USER probe each run on their own thread and share state through this
 * object's fields.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.Runtime.InteropServices;				//  call unmanage dll
using System.IO;
using System.Text;
using System.Collections;							// ArrayList, Queue ...
using UPNPLib;			// UPnPDevice
using Org.Mentalis.Files;							// IniReader ...

namespace TeldaTia
{
	/// <summary>
	/// One queued file transfer, with its send state, the device's reply codes and its playlist
	/// membership.
	/// </summary>
	public class DownloadItem {
		public FileInfo fi;
		public int nFileType = -1;
        public int nState = 0;								// 0: Ready, 1: Downloading, 2: Done, 3: play list mode, just response OK
		public int nCmdResult = 0;							// 0: OK, -1: Busy, 1: No room, 2: Transaction error ...
		/// <summary>
		/// The -999 start value matches none of the statuses UploadStatusHandle checks, so an item
		/// with no reported status keeps waiting.
		/// </summary>
		public int nTxStatus = -999;						// 0: Ready, 1: Downloading, 2: Cancel, 3: Done, -1: Error
        public int nRetry = 0;
		public string strPlayList = "";
		public ulong ulTxBytes = 0;
		/// <summary>
		/// Seconds since 1970, shifted by eight hours. Every stamp in this class uses the same
		/// shift, so the differences taken between stamps are unaffected by it.
		/// </summary>
		public double dTimeStamp = 0;
		public byte nPlayListFlag = 0;					// bit 0: play list mode, bit 1: Frist Item of play list, bit 2: last item of play list

        /// <summary>
        /// Records the file and its media type and stamps the creation time. The file is not opened
        /// or checked for existence here.
        /// </summary>
        public DownloadItem(string filepath, int filetype)
		{
			fi = new FileInfo(filepath);
			nFileType = filetype;
			DateTime nowTime = DateTime.UtcNow;
			DateTime timeStamp = nowTime.AddHours(+8);
			System.TimeSpan diff = timeStamp.Subtract(new DateTime(1970, 1, 1));
			//	Samples
			dTimeStamp = diff.TotalSeconds;
		}
	}

	/// <summary>
	/// Holds one device's description, credentials and copy queue, and wraps the native calls that
	/// all address the device by strUDN and strPresentationURL.
	/// </summary>
	public class DeviceNode {
		//	Native methods
		[DllImport( "User32.dll" )]
		public extern static int MessageBox(IntPtr hWnd, System.String m, System.String c, int type);
		//	open C dll ...
		[DllImport("BellalioSoap.dll")]
		public static extern void SoapC_SetDownloadPort( int port );
		[DllImport("BellalioSoap.dll")]
		public static extern int SoapC_SendCommand( System.String soapAddr, System.String cmd, System.String argdtr, out int result );
		[DllImport("BellalioSoap.dll")]
		public static extern int SoapC_RequestFileDownload( System.String id, System.String soapAddr, System.String filePath, ulong fileLen, int fileType, System.String destFolder );
		[DllImport("BellalioSoap.dll")]
		public static extern int SoapC_DeleteAllFiles( System.String id, System.String soapAddr );
		[DllImport("BellalioSoap.dll")]
		public static extern int SoapC_CancelTransmit( System.String id, System.String soapAddr );
		[DllImport("BellalioSoap.dll")]
		public static extern int SoapC_SetProperty( System.String id, System.String soapAddr, System.String name, System.String value, out int result );
		[DllImport("BellalioSoap.dll")]
		public static extern unsafe int SoapC_GetProperty( System.String id, System.String soapAddr, System.String name, byte * value, int value_len, out int result );
		[DllImport("BellalioSoap.dll")]
		public static extern int SoapC_GetSpaceInfo( System.String id, System.String soapAddr );	
		[DllImport("BellalioSoap.dll")]
		public static extern int SoapC_SetGuiLock( System.String id, System.String soapAddr, bool setlock );
		
		//	Device info
		public System.String strDescription = "";
		public System.String strFriendlyName = "";
		public System.String strManufacturerName = "";
		public System.String strManufacturerURL = "";
		public System.String strModelName = "";
		public System.String strModelNumber = "";
		public System.String strModelURL = "";
		public System.String strPresentationURL = "";
		public System.String strSerialNumber = "";
		public System.String strType = "";
		public System.String strUDN = "";
		public System.String strUPC = "";
		//	Device properties
		public System.String strName = "";
		public System.String strGUser = "";
		public System.String strGPwd = "";
		public System.String strSUser = "";
		public System.String strSPwd = "";
		public System.String strPUser = "";
		public System.String strPPwd = "";
		public System.String strFUser = "";
		public System.String strFPwd = "";

		//	For discovery
		public bool bSearched = false;
		/// <summary>
		/// Starts as Connect. It is not changed anywhere in this class.
		/// </summary>
		public DeviceInfo.DeviceStatus Status = DeviceInfo.DeviceStatus.Connect;

		//	For copy methods
		private ArrayList alDownloadItems = new System.Collections.ArrayList();
		/// <summary>
		/// Paths passed to SetFileList. Each one is either a file or a folder that is walked
		/// recursively.
		/// </summary>
		private System.String[] strFileList;
		/// <summary>
		/// True from the moment the head item's send is attempted until
		/// SetDownloadCompleteOrCancel, or a retry, clears it. Execute uses it to choose between
		/// polling the item and sending it.
		/// </summary>
		private bool bExcuteUpload = false;
		private bool bPropertiesReading = false;
		private bool bPropertiesWritting = false;
		private bool bActive = false;
		/// <summary>
		/// Set and cleared only by CommandHandle, when the device replies to a lock or release
		/// request.
		/// </summary>
		private bool bGuiLock = false;
		/// <summary>
		/// Raised around the modal message boxes in UploadStatusHandle, so Execute skips status
		/// handling while one of them is open.
		/// </summary>
		private bool bDownloadPause = false;
		/// <summary>
		/// Set when any selected file has an unsupported extension, so the user can be told once
		/// the queue is empty.
		/// </summary>
		private bool bInvalidFiles = false;
		/// <summary>
		/// False during the sizing pass, when files are only counted, and true during the real
		/// pass, when DownloadItem entries are queued.
		/// </summary>
		private bool bAddDownloadItems = false;
		/// <summary>
		/// Starts true. ReadPandoraThread clears it only if the last P_USER read returns -5, and
		/// WritePropertiesThread sends P_USER and P_PWD only while it is true.
		/// </summary>
		public bool bPandoraSupport = true;
		//	Values for set space info
		public ulong ulDownloadBytes = 0;
		/// <summary>
		/// Sum of the queued file sizes, used as the 100% mark of progress. ulDownloadBytes grows
		/// toward it as items finish or are skipped.
		/// </summary>
		public ulong ulTotalBytes = 0;
		/// <summary>
		/// Stored by SetSpaceInfo. ulFreeSpace is multiplied by 1024 before it is compared with
		/// byte counts.
		/// </summary>
		public ulong ulTotalSpace = 0;
		public ulong ulFreeSpace = 0;
		//	SC return code
		public int nSoapRC = 0;

		private IniReader Conf = null;
		private IniReader HttpSvrConf = null;
		private double dGuiLockTimeStamp;
		private IntPtr pMainWnd = new System.IntPtr(0);
		private Thread threadAddFileList = null;
		private Thread threadReadProperties = null;
		private Thread threadWriteProperties = null;
		private Thread threadReadPandora = null;
		/// <summary>
		/// Opens httpsvr.ini in the current directory at section Settings; the HTTP port is read
		/// from there. Opens the per-device config file at the section named by id.
		/// </summary>
		public DeviceNode(System.IntPtr pWnd, System.String pathfile, System.String id){
			pMainWnd = pWnd;
			System.String strSvrConfPath = System.IO.Directory.GetCurrentDirectory();
			if(strSvrConfPath.LastIndexOf('\\') != strSvrConfPath.Length)
				strSvrConfPath += '\\';
			strSvrConfPath += "httpsvr.ini";
			HttpSvrConf = new IniReader(strSvrConfPath);
			HttpSvrConf.Section = "Settings";
			//	Check environment UI (configurtion) ...
			Conf = new IniReader(pathfile);
			if(Conf != null)
				Conf.Section = id;
		}
		/// <summary>
		/// Copies the UPnP description into the string fields, turning nulls into empty strings.
		/// </summary>
		public void SetInfo(UPnPDevice upd){
			if(upd != null){
				strUDN = upd.UniqueDeviceName == null ? "" : upd.UniqueDeviceName;
				strDescription = upd.Description == null ? "" : upd.Description;
				strFriendlyName = upd.FriendlyName == null ? "" : upd.FriendlyName;
				strManufacturerName = upd.ManufacturerName == null ? "" : upd.ManufacturerName;
				strManufacturerURL = upd.ManufacturerURL == null ? "" : upd.ManufacturerURL;
				strModelName = upd.ModelName == null ? "" : upd.ModelName;
				strModelNumber = upd.ModelNumber == null ? "" : upd.ModelNumber;
				strModelURL = upd.ModelURL == null ? "" : upd.ModelURL;
				strPresentationURL = "";
				if(upd.PresentationURL != null)
				{
					char[] sep = {':','/'};
					String[] presentationURL = upd.PresentationURL.Split(sep, StringSplitOptions.RemoveEmptyEntries);
					if("http" == presentationURL[0].ToLower())
						strPresentationURL = presentationURL[1];
					else
						strPresentationURL = upd.PresentationURL;
				}
				strSerialNumber = upd.SerialNumber == null ? "" : upd.SerialNumber;
				strType = upd.Type == null ? "" : upd.Type;
				strUPC = upd.UPC == null ? "" : upd.UPC;
			}
		}
		/// <summary>
		/// Restores the four identity fields from this device's config section. It returns false
		/// only when no config reader exists.
		/// </summary>
		public bool ReadSettings(){
			if(Conf == null)
				return false;
			strUDN = Conf.ReadString("UniqueDeviceName");
			strDescription = Conf.ReadString("Description");
			strPresentationURL = Conf.ReadString("PresentationURL");
			strFriendlyName = Conf.ReadString("FriendlyName");
			return true;
		}
		public bool WriteSettings(){
			if(Conf == null)
				return false;
			Conf.Write("UniqueDeviceName", strUDN);
			Conf.Write("Description", strDescription);
			Conf.Write("PresentationURL", strPresentationURL);
			Conf.Write("FriendlyName", strFriendlyName);
			return true;
		}
		/// <summary>
		/// Starts the property read in the background and returns at once. Poll IsReading to learn
		/// when strName and the user names are filled.
		/// </summary>
		public bool ReadProperties(){
			threadReadProperties = new System.Threading.Thread(new ThreadStart(ReadPropertiesThread));
			if(threadReadProperties != null)
			{
				threadReadProperties.Name = "ReadProperties";
				threadReadProperties.Start();
				return true;
			}
			return false;
		}
		private void ReadPropertiesThread(){
			bPropertiesReading = true;
			// Credentials are cleared first. Only the user names are read back, so the password
			// fields stay empty; SetProperty skips empty values, which means a later write leaves
			// the device's passwords unchanged.
			strGUser = "";
			strGPwd = "";
			strSUser = "";
			strSPwd = "";
			strPUser = "";
			strPPwd = "";
			strFUser = "";
			strFPwd = "";
			int rc;
			// Only the DEVICE NAME result decides whether the user names are read. The results of
			// those later reads are ignored.
			nSoapRC = GetProperty("DEVICE NAME", out strName, out rc);
			if(nSoapRC == 0)
			{
				strName = strFriendlyName;					//	Just protect this value.
				GetProperty("S_USER", out strSUser, out rc);
				GetProperty("F_USER", out strFUser, out rc);
				GetProperty("P_USER", out strPUser, out rc);
			}
			bPropertiesReading = false;
		}
		/// <summary>
		/// Starts a background probe that reads P_USER and sets bPandoraSupport from the device's
		/// last error code.
		/// </summary>
		public bool ReadPandora(){
			threadReadPandora = new System.Threading.Thread(new ThreadStart(ReadPandoraThread));
			if(threadReadPandora != null)
			{
				threadReadPandora.Name = "ReadPandora";
				threadReadPandora.Start();
				return true;
			}
			return false;
		}
		/// <summary>
		/// Always makes three reads. A failed read increments cycle in the first test; a successful
		/// one skips that test and increments it in the second.
		/// </summary>
		private void ReadPandoraThread(){
			int rc;
			int ec;
			int cycle = 0;
			strPUser = "";
			strPPwd = "";
			while(true)
			{
				rc = GetProperty("P_USER", out strPUser, out ec);
				// A read counts as a cycle whether or not it is answered, so the probe ends after
				// three reads even when the device can't be reached.
				if(rc != 0 && ec != 0 && (++cycle) < 3)
					continue;
				if((++cycle) >= 3)
					break;
			}
			// Only error code -5 marks P_* properties as unsupported. Any other result, success
			// included, leaves support on.
			bPandoraSupport = -5 == ec ? false : true;
		}
		/// <summary>
		/// Writes the credential fields from a background thread. Poll IsWritting to learn when it
		/// has finished.
		/// </summary>
		public bool WriteProperties(){
			threadWriteProperties = new System.Threading.Thread(new ThreadStart(WritePropertiesThread));
			if(threadWriteProperties != null)
			{
				threadWriteProperties.Name = "WriteProperties";
				threadWriteProperties.Start();
				return true;
			}
			return false;
		}
		private void WritePropertiesThread(){
			bPropertiesWritting = true;
			int rc;
			// If the S_USER write fails, nothing else is sent. An empty strSUser sends nothing but
			// counts as success, so the remaining writes go ahead.
			nSoapRC = SetProperty("S_USER", strSUser, out rc);
			if(nSoapRC == 0)
			{
				SetProperty("S_PWD", strSPwd, out rc);
				SetProperty("F_USER", strFUser, out rc);
				SetProperty("F_PWD", strFPwd, out rc);
				if(bPandoraSupport)
				{
					SetProperty("P_USER", strPUser, out rc);
					SetProperty("P_PWD", strPPwd, out rc);
				}
			}
			bPropertiesWritting = false;
		}
		/// <summary>
		/// Resets the progress counters and the invalid-file flag, then builds the queue on a
		/// background thread. It returns before any file has been checked.
		/// </summary>
		public bool SetFileList(System.String[] filelist){
			strFileList = filelist;
			ulDownloadBytes = ulTotalBytes = 0;
			bInvalidFiles = false;
			threadAddFileList = new System.Threading.Thread(new ThreadStart(AddFileListThread));
			if(threadAddFileList != null)
			{
				threadAddFileList.Name = "AddFileList";
				threadAddFileList.Start();
				return true;
			}
			return false;
		}
		/// <summary>
		/// Groups extensions: 0 for audio, 1 for video, 2 for images, 3 for playlists. It returns
		/// -1 for anything else, including files with no extension.
		/// </summary>
		private int CheckMediaType(System.String filename){
			FileInfo fi = new FileInfo(filename);
			String ext = fi.Extension.ToLower();
			switch(ext){
				case ".wma":	return 0;
				case ".m4a":	return 0;
				case ".wav":	return 0;
				case ".mp3":	return 0;
				case ".aac":	return 0;
				case ".avi":	return 1;
				case ".mpg":	return 1;
				case ".mpeg":	return 1;
				case ".mp4":	return 1;
				case ".jpg":	return 2;
				case ".png":	return 2;
				case ".bmp":	return 2;
				case ".tif":	return 2;
				case ".m3u":	return 3;
				case ".pls":	return 3;
			}
			return -1;
		}
		private void AddFileListThread(){
			// First pass, with bAddDownloadItems false. It only sums ulTotalBytes, and it also
			// sets bInvalidFiles.
			GetCopyFileSize();
			//Warning Message DIALOG for the copy, size of media file is larger than disk free space of the device
			if(ulTotalBytes >= ulFreeSpace*1024)
			{
				MessageBox(pMainWnd, "Can't copy media file(s) to Lumina Frame.\nThe disk free space is not enough.", "Lumina Frame PC Software: " + strFriendlyName, (int)(MessageBoxFlag.Ok | MessageBoxFlag.IconExclamation));
				return;
			}
			ulTotalBytes = 0;		//	Just call GetCopyFileSize
			int result, nRC;
			// Second pass: the session is opened on the device first, then the same walk runs
			// again and this time queues the items. If the device refuses TRANSMIT BEGIN, nothing
			// is queued.
			nRC = SoapC_SendCommand(strPresentationURL, "TRANSMIT BEGIN", "", out result);
			if(0 == nRC)
			{
				bAddDownloadItems = true;
				foreach(System.String filename in strFileList)
					if(File.Exists(filename))
						AddFile(filename);
					else
						AddDirectory(filename);
				// A session that ended up with nothing to send is closed straight away. Otherwise
				// Execute sends the items and SetDownloadCompleteOrCancel closes the session after
				// the last one.
				if(alDownloadItems.Count <= 0)
				{
					SoapC_SendCommand(strPresentationURL, "TRANSMIT END", "", out result);
					if(bInvalidFiles)
						MessageBox(pMainWnd, "Can't copy unsupport file(s) to Lumina Frame.", "Lumina Frame PC Software: " + strFriendlyName, (int)(MessageBoxFlag.Ok | MessageBoxFlag.IconInformation));
				}
			}
		}
		/// <summary>
		/// Sends playlists to AddMediaPlayList and other supported types to AddMediaFile. An
		/// unsupported type only raises bInvalidFiles.
		/// </summary>
		private bool AddFile(System.String filepath){
			bool bret = false;
			if(null != filepath)
			{
				int type = CheckMediaType(filepath);
				if(type >= 0)
				{
					if(3 == type)
						bret = AddMediaPlayList(filepath);
					else
						bret = AddMediaFile(filepath, type);
				}
				else
					bInvalidFiles = true;
			}
			return bret;
		}
		/// <summary>
		/// Walks the selection without queuing anything. Only the byte total and bInvalidFiles
		/// change.
		/// </summary>
		private void GetCopyFileSize(){
			bAddDownloadItems = false;
			foreach(System.String filename in strFileList)
				if(File.Exists(filename))
					AddFile(filename);
				else
					AddDirectory(filename);
		}
		private bool AddMediaFile(System.String filepath, int filetype){
			return AddMediaFile( filepath, filetype, "", 0 );
		}
		/// <summary>
		/// Zero-length files are neither counted nor queued. A type below zero, as CheckMediaType
		/// gives for unsupported playlist entries, is also dropped.
		/// </summary>
		private bool AddMediaFile(System.String filepath, int filetype, System.String playlist, byte playlistflag){
			bool bAdd = false;
			if(null != filepath && filetype >= 0)
			{
				DownloadItem di = new DownloadItem(filepath, filetype);
				if(null != di)
				{
					di.strPlayList = playlist;
					di.nPlayListFlag = playlistflag;
					if(di.fi.Length > 0){
						if(bAddDownloadItems)
							alDownloadItems.Add(di);
						ulTotalBytes += (ulong)di.fi.Length;				//	Show tx bar/percentage of total download
						bAdd = true;
					}
				}
			}
			return bAdd;
		}
		/// <summary>
		/// Adds every file under strDir, depth first. Any exception is swallowed, so a path that is
		/// neither a file nor a readable folder adds nothing.
		/// </summary>
		private void AddDirectory(System.String strDir){
			try
			{
				String[] files = Directory.GetFiles( strDir );
				foreach(System.String file in files)
					if(	File.Exists(file) )
						AddFile(file);
				String[] dirs = Directory.GetDirectories( strDir );
				foreach(System.String dir in dirs)
					AddDirectory( dir );
			}catch {}
		}
		/// <summary>
		/// Expands a playlist into its existing entries and adds each one with its playlist flags.
		/// The playlist file itself is never queued.
		/// </summary>
		public bool AddMediaPlayList(System.String strScrPath){
			bool rc = false;
			ArrayList list = new System.Collections.ArrayList();
			FileInfo pl = new FileInfo( strScrPath );
			if(null != pl && pl.Exists)
			{
				switch( pl.Extension.ToLower() )
				{
					case ".m3u" :
						rc = AddPlayList_M3U( pl, list );
						break;
					case ".pls" :
						rc = AddPlayList_PLS( pl, list );
						break;
				}
				if(rc)
				{
					int i, size = list.Count;
					if(size >= 0)
					{
						int t;
						String param;
						for(i=0; i<size; i++)
						{
							param = (String)list[i];
							// Bit 0 marks playlist mode, bit 1 the first entry and bit 2 the last.
							// For three entries the flags are 3, 1 and 5; a single entry gets 7.
							t = 1;
							if(0 == i)						//	Frist item flag
								t |= 2;
							if(i+1 == size)					//	Last item flag
								t |= 4;
							AddMediaFile(param, CheckMediaType(param), strScrPath, (byte)t );
						}
						list.RemoveRange(0, size);
					}
				}
			}
			return rc;
		}
		/// <summary>
		/// A path with no ':' is taken as relative to the playlist's folder. For example,
		/// "song.mp3" in a playlist in C:\music becomes C:\music\song.mp3. Paths with a drive
		/// letter or a scheme, and empty strings, are returned as they are.
		/// </summary>
		public System.String AddPlayList_GetFullPath(FileInfo pl, System.String filepath){
			System.String fullpath = filepath;
			if(filepath.Length > 0)
			{
				String[] t = filepath.Split(':');			//	Detect URL
				if(t.Length <= 1)
					fullpath = pl.DirectoryName + "\\" + filepath;
			}
			return fullpath;
		}
		private bool AddPlayList_M3U(FileInfo fi, ArrayList list){
			bool rc = false;
			StreamReader sr = new StreamReader( fi.OpenRead() );
			if(null != sr)
			{
				String line = sr.ReadLine();
				sr.Close();
				// Only the first line is checked for the #EXTM3U header; an empty file has none. The
				// file is then reopened and read in full.
				if(line != null && line.LastIndexOf("#EXTM3U") >= 0)
					rc = AddPlayList_M3U_EXT( fi, list );
				else
					rc = AddPlayList_M3U_STD( fi, list );
			}
			return rc;
		}
		/// <summary>
		/// Every non-empty line is treated as a path. Lines that don't name an existing file, such
		/// as comments, fail the File.Exists check and are dropped.
		/// </summary>
		private bool AddPlayList_M3U_STD(FileInfo fi, ArrayList list){
			bool rc = false;
			StreamReader sr = new StreamReader( fi.OpenRead() );
			if(null != sr)
			{
				String line = "";
				while((line = sr.ReadLine()) != null){
					if(line.Length == 0)
						continue;
					line = AddPlayList_GetFullPath( fi, line );
					if(File.Exists( line ))
						list.Add( line );
				}
				sr.Close();
				rc = true;
			}
			return rc;
		}
		private bool AddPlayList_M3U_EXT(FileInfo fi, ArrayList list){
			bool rc = false;
			StreamReader sr = new StreamReader( fi.OpenRead() );
			if(null != sr)
			{
				String line = "";
				while((line = sr.ReadLine()) != null){
					// In extended playlists, lines starting with '#' carry directives and are
					// skipped.
					if(line.Length == 0 || line.IndexOf('#') == 0)
						continue;
					line = AddPlayList_GetFullPath( fi, line );
					if(File.Exists( line ))
						list.Add( line );
				}
				sr.Close();
				rc = true;
			}
			return rc;
		}
		/// <summary>
		/// Reads the [playlist] section as INI data: NumberOfEntries, then File1 to FileN. A
		/// missing or zero count returns false, so nothing from the playlist is added.
		/// </summary>
		private bool AddPlayList_PLS(FileInfo fi, ArrayList list){
			bool rc = false;
			IniReader plsini = new IniReader(fi.FullName);
			if(null != plsini){
				plsini.Section = "playlist";
				int count = plsini.ReadInteger("NumberOfEntries", -1);
				if(count > 0)
				{
					for(int i=1; i<=count; i++)
					{
						System.String key = "File" + i.ToString();
						System.String filename = plsini.ReadString(key);
						filename = AddPlayList_GetFullPath(fi, filename);
						if(File.Exists( filename ))
							list.Add( filename );
					}
					rc = true;
				}
			}
			return rc;
		}
		public void EmptyDownloadList(){
			int num = alDownloadItems.Count;
			if(num > 0)
				alDownloadItems.RemoveRange(0, num);		//	Clear the list for the fault tolerance of download file
		}
		public int GetDownloadItemNum(){
			return alDownloadItems.Count;
		}
		/// <summary>
		/// Replaces the head item. It does nothing and returns false when the queue is empty.
		/// </summary>
		public bool SetDownloadItem(DownloadItem dni){
			bool rc = false;
			if(alDownloadItems.Count > 0)
			{
				alDownloadItems[0] = dni;
				rc = true;
			}
			return rc;
		}
		public DownloadItem GetDownloadItem(){
			DownloadItem di = null;
			if(alDownloadItems.Count > 0)
				di = (DownloadItem)alDownloadItems[0];
			return di;
		}
		/// <summary>
		/// The copy counts as in progress for as long as any item remains queued.
		/// </summary>
		public bool IsDownloading(){
			if(alDownloadItems.Count > 0)	
				return true;
			return false;
		}
		public bool IsReading() {
			return bPropertiesReading;
		}
		public bool IsWritting() {
			return bPropertiesWritting;
		}

		public void SetActive(bool bValue){
			bActive = bValue;
		}
		public bool IsActive(){
			return bActive;
		}
		/// <summary>
		/// Refreshes the stamp that Execute measures its 60-second GUI-lock timeout against. In
		/// this class it is refreshed only when a SET_GUI_LOCK reply succeeds.
		/// </summary>
		public void UpdateGuiLockTimeSample(){
			DateTime nowTime = DateTime.UtcNow;
			DateTime timeStamp = nowTime.AddHours(+8);
			System.TimeSpan diff = timeStamp.Subtract(new DateTime(1970, 1, 1));
			//	Samples
			dGuiLockTimeStamp = diff.TotalSeconds;
		}
		/// <summary>
		/// Advances the copy by at most one step per call. Everything happens only while the GUI
		/// lock is held.
		/// </summary>
		public void Execute(){
			if(!bGuiLock) return;			//	Press Cancel Button anytime ...
			//	Check GUI lock state
			DateTime nowTime = DateTime.UtcNow;
			DateTime timeStamp = nowTime.AddHours(+8);
			System.TimeSpan diff = timeStamp.Subtract(new DateTime(1970, 1, 1));
			double timeout = diff.TotalSeconds - dGuiLockTimeStamp;
			// More than 60 seconds since the lock stamp cancels the whole queue and drops the
			// local lock and active state. No release is sent to the device.
			if(timeout > 60)
			{
				//	Reset GUI lock state
				if(IsDownloading())
					SetDownloadCompleteOrCancel(true);
				bActive = false;
				bGuiLock = false;
				return;
			}
			if(IsDownloading())
			{
				// A total of zero means space information never arrived. Free space of 50 or less,
				// in the same unit that is scaled by 1024 above, stops the copy.
				if(0 == ulTotalSpace || ulFreeSpace <= 50)
				{
					SetDownloadCompleteOrCancel(true);
					MessageBox(pMainWnd, "Insufficent disk space.", "Lumina Frame PC Software: " + strFriendlyName, (int)(MessageBoxFlag.Ok | MessageBoxFlag.IconExclamation));
					return;
				}
				if(bExcuteUpload)
				{
					if(!bDownloadPause)
						UploadStatusHandle();
				}
				else
				{
					SendUploadFileCmd();
				}
			}
		}
		/// <summary>
		/// Sends the head item to the device. rc is true only when the device accepts the download
		/// request.
		/// </summary>
		public bool SendUploadFileCmd(){
			int csize = alDownloadItems.Count;
			if(csize <= 0)
				return false;
			bool rc = false;
			DownloadItem di = (DownloadItem)alDownloadItems[0];
			if(null != di){
				if(di.fi.Exists){
					int result = 0;
					bExcuteUpload = true;
					if((di.nPlayListFlag & 1) == 1 && (di.nPlayListFlag & 2) == 2){			//	Frist item of play list
						// The playlist name is cut at its first dot and given .m3u. For example,
						// "my.list.pls" becomes "my.m3u".
						String[] t = Path.GetFileName(di.strPlayList).Split('.');			//	Get file name of play list without extension (seprate by ".")
						SoapC_SendCommand(strPresentationURL, "PLAYLIST BEGIN", t[0] + ".m3u", out result);
					}
					if(result == 0)
					{
						// Port 5090 is used when httpsvr.ini has no Port entry. The native layer
						// is told the port before each request.
						int port = HttpSvrConf.ReadInteger("Port", 5090);
						SoapC_SetDownloadPort( port );
						DateTime timeStamp = DateTime.UtcNow.AddHours(+8);
						System.TimeSpan diff = timeStamp.Subtract(new DateTime(1970, 1, 1));
						// This stamp is the start of the 5-second retry window in
						// UploadStatusHandle.
						di.dTimeStamp = diff.TotalSeconds;
						result = SoapC_RequestFileDownload( strUDN, strPresentationURL, di.fi.FullName, (ulong)di.fi.Length, di.nFileType, "" );
						if(result == 0){
							di.nState = 1;			//	Downloading
							rc = true;
						}else{
							// Refused: UploadStatusHandle resends it after 5 seconds, as a failed SET_FILE.
							di.nState = 1;
							di.nCmdResult = -1;
						}
					}else{		//	Do others file list entry again, just reply OK.
						//	Just reply OK status ...
						for(int i=0; i<csize; i++){
							DownloadItem di1 = (DownloadItem)alDownloadItems[i];
							if((di1.nPlayListFlag & 1) == 1)
							{
								ulDownloadBytes += (ulong)di1.fi.Length;
								di1.ulTxBytes = (ulong)di1.fi.Length;			//	Samples
								di1.nState = 3;
								if((di1.nPlayListFlag & 4) == 4)		//	Last tiem of play list
									break;
							}
						}
					}
				}
			}
			return rc;
		}
		/// <summary>
		/// Removes the head item, or every item when cancelling. PLAYLIST END is sent with the
		/// playlist's full path if the head item is a playlist's last entry. Once the queue is
		/// empty, the counters are reset and TRANSMIT END is sent.
		/// </summary>
		public void SetDownloadCompleteOrCancel(bool bCancel){
			if(alDownloadItems.Count > 0)
			{
				DownloadItem di = (DownloadItem)alDownloadItems[0];
				if((di.nPlayListFlag & 1) == 1 && (di.nPlayListFlag & 4) == 4)			//	Last item of play list
				{
					int result = 0;
					SoapC_SendCommand(strPresentationURL, "PLAYLIST END", di.strPlayList, out result);
				}
				if(bCancel)
				{
					EmptyDownloadList();
				}
				else
					alDownloadItems.RemoveAt(0);
				if(alDownloadItems.Count == 0)
				{
					int result = 0;
					ulDownloadBytes = ulTotalBytes = 0;
					SoapC_SendCommand(strPresentationURL, "TRANSMIT END", "", out result);
				}
			}
			// Cleared even when the queue was already empty, so the next Execute sends whatever is
			// now at the head.
			bExcuteUpload = false;
		}
		/// <summary>
		/// Asks the device to change the lock only when the requested state differs from bGuiLock.
		/// A true result means the request was accepted; bGuiLock itself changes later, in
		/// CommandHandle.
		/// </summary>
		public bool SetGuiLock(bool enable){
			if(bGuiLock != enable)
			{
				int nRC = SoapC_SetGuiLock(strUDN, strPresentationURL, enable);
				if(0 == nRC)
					return true;
				else
					return false;
			}
			return true;
		}
		public bool IsGuiLock(){
			return bGuiLock;
		}
		public bool DeleteAllFiles(){
			int nRC = SoapC_DeleteAllFiles(strUDN, strPresentationURL);
			if(0 == nRC)
				return true;
			else
				return false;
		}
		public bool CancelTransmit(){
			int nRC = SoapC_CancelTransmit(strUDN, strPresentationURL);
			if(0 == nRC)
				return true;
			else
				return false;
		}
		/// <summary>
		/// An empty value is not sent and reports success with result 0.
		/// </summary>
		private int SetProperty(System.String name, System.String value, out int result)
		{
			if(value.Length > 0)
			{
				int nRC = SoapC_SetProperty(strUDN, strPresentationURL, name, value, out result);
				return nRC;
			}
			result = 0;
			return 0;
		}
		/// <summary>
		/// Returns the transport code; the device's own code comes back in result. value is set
		/// only when both are zero.
		/// </summary>
		private unsafe int GetProperty(System.String name, out System.String value, out int result)
		{
			{
				int len = 128;
				value = "";
				// 129 bytes, but only 128 are offered to the native call, leaving one spare byte.
				byte[] byteValue = new byte[len + 1];
				//	fixed means pin this variable, it will not be collect by GC.
				fixed(byte * pValue = byteValue)
				{
					int nRC = SoapC_GetProperty(strUDN, strPresentationURL, name, pValue, len, out result);
					if(0 == nRC && 0 == result)
					{
						// Text is taken up to the first zero. If none appears in the 128 bytes, value
						// stays empty.
						for(int i=0; i<len; i++)
							if(byteValue[i] == 0) {
								value = Encoding.ASCII.GetString( byteValue, 0, i );
								break;
							}
					}
					return nRC;
				}
			}
		}
		/// <summary>
		/// Only requests the figures. They are stored when SetSpaceInfo is called with the reply.
		/// </summary>
		public bool GetSpaceInfo(){
			bool rc = false;
			int nRC = SoapC_GetSpaceInfo(strUDN, strPresentationURL);
			if(0 == nRC)
				rc = true;
			return rc;
		}
		public void SetSpaceInfo(ulong total, ulong free){
			ulTotalSpace = total;
			ulFreeSpace = free;
		}

		/// <summary>
		/// Applies a device reply, identified by DeviceCommand, to this node's state. rc is the
		/// transport outcome and result is the device's answer.
		/// </summary>
		public void CommandHandle(int command, int rc, int result){
			if((int)DeviceCommand.SET_FILE == command){
				DownloadItem di = GetDownloadItem();
				if(null != di)
					di.nCmdResult = rc == 0 ? result : -1;
			}else
			if((int)DeviceCommand.DELETE_ALL_FILES == command)
			{
				if(rc == 0)
					MessageBox(pMainWnd, "All files deleted.", "Lumina Frame PC Software: " + strFriendlyName, (int)(MessageBoxFlag.Ok | MessageBoxFlag.IconInformation));
				else
					MessageBox(pMainWnd, "Unable to connect to your Lumina Frame.", "Lumina Frame PC Software: " + strFriendlyName, (int)(MessageBoxFlag.Ok | MessageBoxFlag.IconExclamation));
			}else
			if((int)DeviceCommand.CANCEL_TRANSMIT == command)
			{
				//	Just reset set all download bars
				SetDownloadCompleteOrCancel(true);
				if(rc != 0)
					MessageBox(pMainWnd, "Unable to connect to your Lumina Frame.", "Lumina Frame PC Software: " + strFriendlyName, (int)(MessageBoxFlag.Ok | MessageBoxFlag.IconExclamation));
			}else
			if((int)DeviceCommand.SET_GUI_LOCK == command)
			{
				// On success the lock starts and its timeout clock begins. The Pandora probe also
				// runs each time the lock is taken.
				if(rc == 0 && result == 0){
					bGuiLock = true;
					UpdateGuiLockTimeSample();
					if(rc == 0)
						ReadPandora();
				}
				else{
					SetActive( false );							//	Reset X value
					MessageBox(pMainWnd, "Can't connect to device.\nThe Lumina Frame should be returned to main menu.", "Lumina Frame PC Software: " + strFriendlyName, (int)(MessageBoxFlag.Ok | MessageBoxFlag.IconExclamation));
				}
			}else
			if((int)DeviceCommand.REL_GUI_LOCK == command)
			{
				SetActive( false );							//	Reset X value
				bGuiLock = false;
				if(rc != 0 || result != 0)
					MessageBox(pMainWnd, "Can't connect to device.\nThe Lumina Frame should be returned to main menu.", "Lumina Frame PC Software: " + strFriendlyName, (int)(MessageBoxFlag.Ok | MessageBoxFlag.IconError));
			}
		}
		/// <summary>
		/// State machine for the head item. In state 1 it acts on nCmdResult; in states 2 and 3 it
		/// removes the item and moves on.
		/// </summary>
		public void UploadStatusHandle(){
			DownloadItem di = GetDownloadItem();
			if(null != di){
				switch(di.nState){
					case 1:						//	Downloading
						// Result 3: this file is skipped but its bytes are counted, so progress
						// still reaches 100%, and the rest of the queue continues.
						if(3 == di.nCmdResult)
						{
							ulDownloadBytes += (ulong)di.fi.Length;			//	Samples
							di.nState = 2;
							bDownloadPause = true;
							MessageBox(pMainWnd, "Can't copy media file to Lumina Frame.\nThe disk free space is not enough.", "Lumina Frame PC Software: " + strFriendlyName, (int)(MessageBoxFlag.Ok | MessageBoxFlag.IconExclamation));
							bDownloadPause = false;
							break;
						}
						// Result 5: the device is full by file count, so the whole queue is
						// cancelled.
						if(5 == di.nCmdResult)
						{
							ulDownloadBytes += (ulong)di.fi.Length;			//	Samples
							bDownloadPause = true;
							SetDownloadCompleteOrCancel(true);
							MessageBox(pMainWnd, "Can't copy media file to Lumina Frame.\nBuilt-in memory has reached the maximum number of files.", "Lumina Frame PC Software: " + strFriendlyName, (int)(MessageBoxFlag.Ok | MessageBoxFlag.IconExclamation));
							bDownloadPause = false;
							break;
						}
						if(0 == di.nCmdResult)
						{
							// With result 0 the item stays in state 1 until the device reports
							// transfer status 0, 2, -1 or -2. Any other status keeps it waiting.
							if(0 == di.nTxStatus || 2 == di.nTxStatus || -1 == di.nTxStatus || -2 == di.nTxStatus)
							//	-2 means firewall on ...
							{
								//	Don't count si.ulTxBytes on this state, device already has climb the pointer.
								di.nState = 2;
							}
						}else
						if(-1 == di.nCmdResult || 1 == di.nCmdResult || 2 == di.nCmdResult)				//	No cookie or No process or don't return false value
						{
							DateTime nowTime = DateTime.UtcNow;
							DateTime timeStamp = nowTime.AddHours(+8);
							System.TimeSpan diff = timeStamp.Subtract(new DateTime(1970, 1, 1));
							double timeout = diff.TotalSeconds - di.dTimeStamp;			//	DeviceStatus sampled time
							// Retries are spaced at least 5 seconds apart. The first send counts
							// as one attempt, so three attempts are made in all: nRetry reaching 3
							// skips the file and counts it as done.
							if(timeout >= 5)											//	5 second
							{
								if((++di.nRetry) >= 3)
								{
									ulDownloadBytes += (ulong)di.fi.Length;			//	Samples
									di.nState = 2;			//	Skip it.
								}
								else
								{
									di.dTimeStamp = DateTime.UtcNow.AddHours(+8).Subtract(new DateTime(1970, 1, 1)).TotalSeconds;
									// State 0 with bExcuteUpload cleared makes the next Execute
									// call SendUploadFileCmd again for the same item, which also
									// refreshes its stamp.
									di.nState = 0;			//	Count for retry
									bExcuteUpload = false;	//	SEND_FILE cycle
								}
							}
						}
						break;
					case 2:						//	Done
					case 3:						//	Done
						SetDownloadCompleteOrCancel(false);
						// The unsupported-file notice is shown only after the last item has been
						// removed.
						if(alDownloadItems.Count == 0 && bInvalidFiles)
							MessageBox(pMainWnd, "Can't copy unsupported file(s) to Lumina Frame.", "Lumina Frame PC Software: " + strFriendlyName, (int)(MessageBoxFlag.Ok | MessageBoxFlag.IconInformation));
						break;
				}
			}
		}
	}
}
