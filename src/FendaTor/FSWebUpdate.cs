/*
 * Checks online for the latest version and download link of the BentleyVideo package.
 * NewVersionCheck starts a background thread that downloads a JSON document, copies two fields
 * into notifying properties, marks the check as done and raises FirmwareUpdateDetected.
 * PropertyChanged and FirmwareUpdateDetected both fire on that worker thread, so UI subscribers
 * must marshal to their dispatcher.
 */
using RalvaTia;
using System;
using System.ComponentModel;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Web.Helpers;

namespace FendaTor
{	
		
    public class FSWebUpdate : INotifyPropertyChanged
    {
		private bool	m_IsBentleyVideoVersionAcquired	= false;
		private string	m_LinkToZip						= null;
		
		public event DelegateFirmwareUpdateDetected FirmwareUpdateDetected;
		
		/// <summary>
		/// Set true once the worker finishes, whether or not the download or parsing succeeded; it
		/// raises no PropertyChanged.
		/// </summary>
		public bool		IsOnlineUpdateChecked		{ get; private set; }		
		public string	BentleyVideoVersion			{ get; set; } = "0.0.0.0";
				
		public event PropertyChangedEventHandler PropertyChanged;
		private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		public void NewVersionCheck()
		{
			new Thread(() =>
			{
				Thread.CurrentThread.IsBackground = true;
				string jsonContent = string.Empty;
				string contentInUTF8 = string.Empty;
				WebClient webClient = new WebClient();
				try
				{
					System.Net.ServicePointManager.Expect100Continue = true;
					// Applies TLS 1.2 to every later ServicePointManager connection in the
					// process, not only to this request.
					System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;					
					// Uses the registry value as the URL when it is a string, and the built-in
					// default otherwise.
					jsonContent = webClient.DownloadString(Util.RegistryValueGet("SOFTWARE\\Jalnerio Welmenia AG\\JalnerioWheel", "WebUpdateUrl") as string ?? "https://downloads.example/links.json?raw=1");
					// The text is encoded with the system default code page, and those bytes are
					// then decoded as UTF-8.
					byte[] byteContent = Encoding.Default.GetBytes(jsonContent);
					contentInUTF8 = Encoding.UTF8.GetString(byteContent);
				}
				catch (Exception ee)
				{
					UtilLogger.Log("FSWebUpdate::NewVersionCheck [1] | Message: " + ee.Message + " From: " + ee.TargetSite?.ToString() + " HResult " + ee.HResult.ToString(), true);					
				}
				webClient.Dispose();

				// An empty result covers both a failed download and an empty response; this path
				// returns without raising FirmwareUpdateDetected.
				if (string.IsNullOrEmpty(contentInUTF8))
				{
					UtilLogger.Log("FSWebUpdate::NewVersionCheck string.IsNullOrEmpty(jsonContent)!", true);
					IsOnlineUpdateChecked = true;
					return;
				}

				try
				{
					dynamic linksObj = Json.Decode(contentInUTF8);

					// Lookup or parse errors are logged by the catch below, which leaves
					// IsBentleyVideoVersionAcquired unchanged.
					BentleyVideoVersion = linksObj["BentleyVideo"]["latestVersion"];
					LinkToZip			= linksObj["BentleyVideo"]["zip"];
					UtilLogger.Log("Web Version Bentley video:" + this.BentleyVideoVersion, true);
					IsBentleyVideoVersionAcquired	= true;
				}
				catch (Exception ee)
				{
					UtilLogger.Log("FSWebUpdate::NewVersionCheck [2] | Message: " + ee.Message + " From: " + ee.TargetSite?.ToString() + " HResult " + ee.HResult.ToString(), true);					
				}

				IsOnlineUpdateChecked = true;

				// Raised even when parsing failed, so handlers should check
				// IsBentleyVideoVersionAcquired before using the values.
				if (FirmwareUpdateDetected != null)
				{
					FirmwareUpdateDetected();
				}
			}).Start();
		}

		#region Properties
		public bool IsBentleyVideoVersionAcquired
		{
			get { return m_IsBentleyVideoVersionAcquired; }
			set
			{
				m_IsBentleyVideoVersionAcquired = value;
				NotifyPropertyChanged("IsBentleyVideoVersionAcquired");
			}
		}

		public string LinkToZip
		{
			get { return m_LinkToZip; }
			set
			{
				m_LinkToZip = value;
				NotifyPropertyChanged("LinkToZip");
			}
		}
		#endregion Properties
	}
}
