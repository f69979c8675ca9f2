using System;
using Microsoft.Win32;
using System.Configuration.Install;

namespace PritaVan.Registry
{
	using Registry = Microsoft.Win32.Registry;

	/// <summary>
	/// PritaVanRegistry - implementation of generic Registry functions
	/// </summary>
	public class PritaVanRegistry
	{
		#region Members

		/// <summary>
		/// Key Root Path
		/// </summary>
		public string stKeyRoot = "SOFTWARE\\DorvoVik\\Digital PritaVan\\";
		/// <summary>
		/// stRegKeyInstallFolderName
		/// </summary>
		public string stRegKeyInstallFolderPathName = @"Application Folder";
		/// <summary>
		/// Last Error returned from one of the functions
		/// </summary>
		public string stLastError = "";

		#endregion Members

		#region Public API

		/// <summary>
		/// GetRegString
		/// </summary>
		/// <param name="stKey"></param>
		/// <returns></returns>
		public string GetRegString(string stKey)
		{
			string stReturnValue = "";
			// The key is opened read-only under HKEY_LOCAL_MACHINE. A missing key gives "", a
			// missing value gives null.
			RegistryKey oRegistryKey = Registry.LocalMachine.OpenSubKey(stKeyRoot);
			if (oRegistryKey != null)
			{
				stReturnValue = (string)oRegistryKey.GetValue(stKey);
			}

			return stReturnValue;
		}

		/// <summary>
		/// GetInstallFolderRegKey
		/// </summary>
		/// <returns></returns>
		public string GetInstallFolderRegKey()
		{
			// Example: with a subclass root ending in PDF Digitizer, this yields ...\PDF
			// Digitizer\Application Folder.
			return (stKeyRoot + @"\" + stRegKeyInstallFolderPathName);
		}

		/// <summary>
		/// GetInstallFolder
		/// </summary>
		/// <returns></returns>
		public string GetInstallFolder()
		{
			return (RegistryHelper.GetRegString(stKeyRoot, stRegKeyInstallFolderPathName));
		}


		#endregion Public API

		public virtual bool WriteFoldersToRegistry(string stFolder)
		{
			return false;
		}

		public virtual bool RemoveFoldersFromRegistry(string stFolder, bool fLeaveData)
		{
			return false;
		}
	}

	/// <summary>
	/// PDFDigitizerRegistry
	/// </summary>
	public class PDFDigitizerRegistry : PritaVanRegistry
	{
		#region Members

		/// <summary>
		/// Default Folder name for PDF Digitizer
		/// </summary>
		public static string stDefaultFolder = @"C:\DADigitizer";
		/// <summary>
		/// Root Folder
		/// </summary>
		public string stRootFolder = "";
		/// <summary>
		/// stRegKeyPrinterOutputFolderName
		/// </summary>
		public string stRegKeyPrinterOutputFolderName = @"Output Folder";
		/// <summary>
		/// stRegKeyPaperSize
		/// </summary>
		public string stRegKeyPaperSize = @"Paper Size";
		/// <summary>
		/// stDefaultOutputFolderName
		/// </summary>
		public string stDefaultOutputFolderName = @"Out";

		#endregion Members

		#region Public API

		/// <summary>
		/// Constructor
		/// </summary>
		public PDFDigitizerRegistry()
		{
			// stKeyRoot already ends with a backslash, so this gives SOFTWARE\DorvoVik\Digital
			// PritaVan\PDF Digitizer. Each instance appends exactly once.
			stKeyRoot += @"PDF Digitizer";
			stRootFolder = PDFDigitizerRegistry.stDefaultFolder;
		}

		/// <summary>
		/// Returns TRUE if the PDF Digitizer's registry entries exist
		/// AND the folder registered exists as well.
		/// </summary>
		/// <returns>Boolean.</returns>
		public bool IsInstalled()
		{
			bool fReturnValue = false;
			string stFolder = GetPrinterOutputFolder();
			try
			{
				// A missing registry value comes back as null. The Length access then throws; that
				// is caught here, recorded in stLastError, and gives false.
				if (stFolder.Length > 0)
				{
					fReturnValue = System.IO.Directory.Exists(stFolder);
				}
			}
			catch (Exception e)
			{
				stLastError = e.Message;
			}
			return fReturnValue;
		}

		/// <summary>
		/// GetPrinterOutputFolder
		/// </summary>
		/// <returns></returns>
		public string GetPrinterOutputFolder()
		{
			return (RegistryHelper.GetRegString(stKeyRoot, stRegKeyPrinterOutputFolderName));
		}

		/// <summary>
		/// GetPaperSize
		/// </summary>
		/// <returns></returns>
		public string GetPaperSize()
		{
			return (RegistryHelper.GetRegString(stKeyRoot, stRegKeyPaperSize));
		}

		/// <summary>
		/// SavePaperSize
		/// </summary>
		/// <returns></returns>
		public bool SavePaperSize(string stPaperSize)
		{
			bool fReturnValue = false;
			// A null key means GuaranteeRegKey failed, and the reason is in
			// RegistryHelper.stLastEvent.
			RegistryKey rkSubKey = RegistryHelper.GuaranteeRegKey(stKeyRoot);
			if (rkSubKey != null)
			{
				rkSubKey.SetValue(stRegKeyPaperSize, stPaperSize);
				fReturnValue = true;
			}
			return fReturnValue;
		}

		/// <summary>
		/// WriteFoldersToRegistry
		/// </summary>
		/// <param name="stFolder"></param>
		/// <returns></returns>
		public override bool WriteFoldersToRegistry(string stFolder)
		{
			bool fReturnValue = false;
			// Save Root Path
			if (stFolder.Length > 0)
			{
				// stFolder must not be null. An empty string keeps the root set earlier, which
				// starts as the default folder.
				stRootFolder = stFolder;
			}

			// Each folder is created before its path is written, and the value GuaranteeFolder
			// returns is what gets stored. Example: root C:\DADigitizer gives output folder
			// C:\DADigitizer\Out.
			RegistryKey rkSubKey = RegistryHelper.GuaranteeRegKey(stKeyRoot);
			if (rkSubKey != null)
			{
				// Save Install Folder
				rkSubKey.SetValue(stRegKeyInstallFolderPathName,
					FolderHelper.GuaranteeFolder(stRootFolder));
				// Save Output folder
				rkSubKey.SetValue(stRegKeyPrinterOutputFolderName,
					FolderHelper.GuaranteeFolder(stRootFolder + @"\" + stDefaultOutputFolderName));
				// Save Default Paper Size of Letter
				rkSubKey.SetValue(stRegKeyPaperSize, "letter");
				// The paper size is reset to "letter" on every call, replacing any value saved
				// with SavePaperSize.
				fReturnValue = true;
			}
			return fReturnValue;
		}

		public override bool RemoveFoldersFromRegistry(string stFolder, bool fLeaveData)
		{
			// Save Root Path
			if (stFolder.Length > 0)
			{
				stRootFolder = stFolder;
			}

			// Remove Output folder
			FolderHelper.EliminateFolder(stRootFolder + @"\" + stDefaultOutputFolderName);

			// Remove tree
			return RegistryHelper.RemoveRegKey(stKeyRoot);
		}

		#endregion Public API

	}

	/// <summary>
	/// WHSClientRegistry
	/// </summary>
	public class WHSClientRegistry : PritaVanRegistry
	{
		#region Members
		/// <summary>
		/// Root Folder
		/// </summary>
		public string stRootFolder = "";

		#endregion Members

		#region Public API

		/// <summary>
		/// Constructor
		/// </summary>
		public WHSClientRegistry()
		{
			stKeyRoot += @"Windows Home Server Client";
		}

		public override bool WriteFoldersToRegistry(string stFolder)
		{
			bool fReturnValue = false;
			// Save Root Path
			if (stFolder.Length > 0)
			{
				stRootFolder = stFolder;
			}

			// Unlike the other writers, this stores the root as given and creates no folder.
			RegistryKey rkSubKey = RegistryHelper.GuaranteeRegKey(stKeyRoot);
			if (rkSubKey != null)
			{
				// Save Install Folder
				rkSubKey.SetValue(stRegKeyInstallFolderPathName, stRootFolder);
				fReturnValue = true;
			}
			return fReturnValue;
		}

		public override bool RemoveFoldersFromRegistry(string stFolder, bool fLeaveData)
		{
			// Save Root Path
			if (stFolder.Length > 0)
			{
				stRootFolder = stFolder;
			}

			return RegistryHelper.RemoveRegKey(stKeyRoot);
		}

		#endregion Public API
	}


	/// <summary>
	/// WHSWebServiceRegistry
	/// </summary>
	public class WHSWebServiceRegistry : PritaVanRegistry
	{
		#region Members

		/// <summary>
		/// Default Folder name for Web Service
		/// </summary>
		public static string stDefaultFolder = @"C:\Inetpub\wwwroot\DAWebService";
		/// <summary>
		/// Root Folder
		/// </summary>
		public string stRootFolder = "";
		/// <summary>
		/// Registry Entry to Check for WHS Service Installed
		/// </summary>
		public string stInstallEntryName = "Installed";
		/// <summary>
		/// Registry Entry Value to Check for WHS Service Installed
		/// </summary>
		public string stInstallEntryValue = "Yes";
		/// <summary>
		/// Connection String - Name of the registry entry (in app config)
		/// </summary>
		public string stConnectionStringName = "ConnectionString";
		/// <summary>
		/// Database Path - Name of the registry entry (in app config)
		/// </summary>
		public string stDatabasePathName = "DatabasePath";
		/// <summary>
		/// File for Web Service Installation
		/// </summary>
		public string stInstallationFile = "DAWebService.msi";
		/// <summary>
		/// OLEDB Connection String
		/// </summary>
		public string stOleDbConnectionStringFormat = "Provider=Microsoft.Jet.OLEDB.4.0;" +
										  "Data Source={0};Persist Security Info=True";
		/// <summary>
		/// SQL Express Connection String
		/// </summary>
		public string stSqlExpressConnectionStringFormat =
			@"Data Source=.\SQLEXPRESS;" +
			"AttachDbFilename={0};" +
			"Integrated Security=True;" +
			"User Instance=True;" +
			"Asynchronous Processing=true";
		/// <summary>
		/// OLEDB Database Path
		/// </summary>
		public string stOleDbDatabasePath = @"C:\Inetpub\wwwroot\DAWebService\App_Data\PritaVanStore.mdb";
		/// <summary>
		/// SQL Express Database Path
		/// </summary>
		public string stSqlExpressDatabasePath = @"C:\Inetpub\wwwroot\DAWebService\App_Data\PritaVanStore.mdf";
		/// <summary>
		/// OLEDB Database Name
		/// </summary>
		public string stOleDbDatabase = @"PritaVanStore.mdb";
		/// <summary>
		/// SQL Express Database Name
		/// </summary>
		public string stSqlExpressDatabase = @"PritaVanStore.mdf";
		/// <summary>
		/// OLEDB Template Database Name
		/// </summary>
		public string stOleDbDatabaseTemplate = @"PritaVanStore-Template.mdb";
		/// <summary>
		/// SQL Express template Database Name
		/// </summary>
		public string stSqlExpressDatabaseTemplate = @"PritaVanStore-Template.mdf";

		#endregion Members

		#region Public API

		/// <summary>
		/// Constructor
		/// </summary>
		public WHSWebServiceRegistry()
		{
			// The appended part is itself two levels deep: a WebService key under Windows Home
			// Server.
			stKeyRoot += @"Windows Home Server\WebService";
			stRootFolder = WHSWebServiceRegistry.stDefaultFolder;
		}

		/// <summary>
		/// GetConnectionString
		/// </summary>
		/// <returns></returns>
		public string GetConnectionString()
		{
			return (RegistryHelper.GetRegString(stKeyRoot, stConnectionStringName));
		}

		/// <summary>
		/// GetDatabasePath
		/// </summary>
		/// <returns></returns>
		public string GetDatabasePath()
		{
			return (RegistryHelper.GetRegString(stKeyRoot, stDatabasePathName));
		}

		/// <summary>
		/// ConnectionString for Web service
		/// </summary>
		/// <param name="stDBPath"></param>
		/// <param name="fSqlExpress"></param>
		/// <returns></returns>
		public bool WriteConnectionString(string stDBPath, bool fSqlExpress)
		{
			bool fReturnValue = false;
			string stConnectionString = "";
			string stDataMDFPath = stDBPath;

			// A null or empty path falls back to the default file for the chosen provider.
			// Example: fSqlExpress true with "" puts
			// AttachDbFilename=C:\Inetpub\wwwroot\DAWebService\App_Data\PritaVanStore.mdf into the
			// string.
			if (fSqlExpress)
			{
				if ((stDBPath == null) || (stDBPath.Length <= 0))
				{
					stDataMDFPath = stSqlExpressDatabasePath;
				}
				stConnectionString = string.Format(stSqlExpressConnectionStringFormat, stDataMDFPath);
			}
			else
			{
				if ((stDBPath == null) || (stDBPath.Length <= 0))
				{
					stDataMDFPath = stOleDbDatabasePath;
				}
				stConnectionString = string.Format(stOleDbConnectionStringFormat, stDataMDFPath);
			}

			RegistryKey rkSubKey = RegistryHelper.GuaranteeRegKey(stKeyRoot);
			if (rkSubKey != null)
			{
				// Save Connection String and Database Path
				rkSubKey.SetValue(stConnectionStringName, stConnectionString);
				// The resolved path is stored next to the connection string, so both values name
				// the same file.
				rkSubKey.SetValue(stDatabasePathName, stDataMDFPath);
				fReturnValue = true;
			}

			return fReturnValue;
		}

		public override bool WriteFoldersToRegistry(string stFolder)
		{
			bool fReturnValue = false;
			// Save Root Path
			if (stFolder.Length > 0)
			{
				stRootFolder = stFolder;
			}

			RegistryKey rkSubKey = RegistryHelper.GuaranteeRegKey(stKeyRoot);
			if (rkSubKey != null)
			{
				// Save Install Folder
				rkSubKey.SetValue(stRegKeyInstallFolderPathName, stRootFolder);
				fReturnValue = true;
			}
			return fReturnValue;
		}

		public override bool RemoveFoldersFromRegistry(string stFolder, bool fLeaveData)
		{
			// Save Root Path
			if (stFolder.Length > 0)
			{
				stRootFolder = stFolder;
			}

			// Remove tree
			return RegistryHelper.RemoveRegKey(stKeyRoot);
		}


		#endregion Public API
	}


	/// <summary>
	/// WHSRegistry - Specialized for WHS
	/// </summary>
	public class WHSRegistry : PritaVanRegistry
	{
		#region Members

		/// <summary>
		/// Main Root Path
		/// </summary>
		public string stRootPath = "";
		/// <summary>
		/// stVaultSubFolder
		/// </summary>
		public string stVaultSubFolder = @"Vault";
		/// <summary>
		/// stHistorySubFolder
		/// </summary>
		public string stHistorySubFolder = @"History";
		/// <summary>
		/// stCacheSubFolder
		/// </summary>
		public string stCacheSubFolder = @"Cache";
		/// <summary>
		/// stDatabaseSubFolder
		/// </summary>
		public string stDatabaseSubFolder = @"Data";

		/// <summary>
		/// AH_REGISTRY_PRITAVAN_WHS_ENTRY_DATACONNECTIONSTRING
		/// </summary>
		public string stAHRegKeyDataConnectionString = @"DataConnString";
		/// <summary>
		/// AH_REGISTRY_PRITAVAN_WHS_ENTRY_DATAPATH
		/// </summary>
		public string stAHRegKeyDataPath = @"DataPath";
		/// <summary>
		/// AH_REGISTRY_PRITAVAN_WHS_ENTRY_CACHEPATH
		/// </summary>
		public string stAHRegKeyCachePath = @"CachePath";
		/// <summary>
		/// AH_REGISTRY_PRITAVAN_WHS_ENTRY_VAULTPATH
		/// </summary>
		public string stAHRegKeyVaultPath = @"VaultPath";
		/// <summary>
		/// AH_REGISTRY_PRITAVAN_WHS_ENTRY_HISTORYPATH
		/// </summary>
		public string stAHRegKeyHistoryPath = @"HistoryPath";
		#endregion Members

		public WHSRegistry(string stFolder)
		{
			stKeyRoot += @"Windows Home Server";
			// The folder is kept as passed. A later call with an empty stFolder reuses it.
			stRootPath = stFolder;
		}

		public override bool WriteFoldersToRegistry(string stFolder)
		{
			bool fReturnValue = false;
			// Save Root Path
			if (stFolder.Length > 0)
			{
				stRootPath = stFolder;
			}

			// Each subfolder is created before its value is written. Example: root D:\Store gives
			// VaultPath D:\Store\Vault.
			RegistryKey rkSubKey = RegistryHelper.GuaranteeRegKey(stKeyRoot);
			if (rkSubKey != null)
			{
				// Save Install Folder
				rkSubKey.SetValue(stRegKeyInstallFolderPathName,
					FolderHelper.GuaranteeFolder(stRootPath));
				// Save Vault folder
				rkSubKey.SetValue(stAHRegKeyVaultPath,
					FolderHelper.GuaranteeFolder(stRootPath + @"\" + stVaultSubFolder));
				// Save History folder
				rkSubKey.SetValue(stAHRegKeyHistoryPath,
					FolderHelper.GuaranteeFolder(stRootPath + @"\" + stHistorySubFolder));
				// Save Cache folder
				rkSubKey.SetValue(stAHRegKeyCachePath,
					FolderHelper.GuaranteeFolder(stRootPath + @"\" + stCacheSubFolder));
				// Save Data folder
				rkSubKey.SetValue(stAHRegKeyDataPath,
					FolderHelper.GuaranteeFolder(stRootPath + @"\" + stDatabaseSubFolder));
				fReturnValue = true;
			}
			return fReturnValue;
		}

		public override bool RemoveFoldersFromRegistry(string stFolder, bool fLeaveData)
		{
			bool fReturnValue = true;
			// With fLeaveData true, nothing is removed and true is returned.
			if (fLeaveData == false)
			{
				// Save Root Path
				if (stFolder.Length > 0)
				{
					stRootPath = stFolder;
				}

				// Remove Cache Folder + contents
				FolderHelper.EliminateFolder(stRootPath + @"\" + stCacheSubFolder);
				// Remove History Folder + contents
				FolderHelper.EliminateFolder(stRootPath + @"\" + stHistorySubFolder);
				// Remove Vault Folder + contents
				FolderHelper.EliminateFolder(stRootPath + @"\" + stVaultSubFolder);
				// Remove Database Folder + contents
				FolderHelper.EliminateFolder(stRootPath + @"\" + stDatabaseSubFolder);
				// Remove Root Folder Folder + contents
				FolderHelper.EliminateFolder(stRootPath);

				// Remove tree
				fReturnValue = RegistryHelper.RemoveRegKey(stKeyRoot);
			}
			return fReturnValue;
		}
	}


	/// <summary>
	/// FolderHelper
	/// </summary>
	public class FolderHelper
	{
		/// <summary>
		/// GuaranteeFolder
		/// </summary>
		/// <param name="stFolder"></param>
		/// <returns></returns>
		public static string GuaranteeFolder(string stFolder)
		{
			try
			{
				// CreateDirectory also creates any missing parent folders.
				if (System.IO.Directory.Exists(stFolder) == false)
				{
					System.IO.Directory.CreateDirectory(stFolder);
				}
			}
			catch (Exception e)
			{
				// On failure the caller gets this message, starting with XXXX, instead of the
				// folder. The writers store whatever is returned in the registry.
				stFolder = "XXXX: Bad Folder Name Passed = " + stFolder + " " + e.Message;
			}

			return (stFolder);
		}

		/// <summary>
		/// EliminateFolder
		/// </summary>
		/// <param name="stFolder"></param>
		/// <returns></returns>
		public static string EliminateFolder(string stFolder)
		{
			try
			{
				if (System.IO.Directory.Exists(stFolder) == true)
				{
					// The recursive delete removes all files and subfolders.
					System.IO.Directory.Delete(stFolder, true);
				}
				// "" means success, including when the folder did not exist.
				stFolder = "";
			}
			catch (Exception e)
			{
				stFolder = "XXXX: Bad Folder Name Passed = " + stFolder + " " + e.Message;
			}

			return (stFolder);
		}
	}

	/// <summary>
	/// RegistryHelper
	/// </summary>
	public class RegistryHelper
	{
		#region Members
		/// <summary>
		/// stLastEvent
		/// </summary>
		public static string stLastEvent = "";
		#endregion Members

		/// <summary>
		/// GetRegString
		/// </summary>
		/// <param name="stKey"></param>
		/// <param name="stName"></param>
		/// <returns></returns>
		public static string GetRegString(string stKey, string stName)
		{
			RegistryKey rkSubKey = null;
			string stReturnValue = "";

			try
			{
				rkSubKey = Registry.LocalMachine.OpenSubKey(stKey);

				if (rkSubKey != null)
				{
					// A key that exists without this value yields null, not "". Only a missing key
					// or an exception gives "".
					stReturnValue = (string)rkSubKey.GetValue(stName);
				}
			}
			catch (Exception e)
			{
				// stLastEvent is static and shared by every caller, so it holds only the most
				// recent failure.
				stLastEvent = e.Message;
			}

			return stReturnValue;
		}

		/// <summary>
		/// GuaranteeRegKey
		/// </summary>
		/// <param name="stKey"></param>
		/// <returns></returns>
		public static RegistryKey GuaranteeRegKey(string stKey)
		{
			RegistryKey rkSubKey = null;

			try
			{
				// Opens the key writable with full control. If it does not exist, OpenSubKey
				// returns null and the key is created. Any exception, such as lacking write rights
				// under HKEY_LOCAL_MACHINE, leaves null for the caller and its message in
				// stLastEvent.
				rkSubKey = Registry.LocalMachine.OpenSubKey(stKey,
					RegistryKeyPermissionCheck.ReadWriteSubTree,
					System.Security.AccessControl.RegistryRights.FullControl);

				if (rkSubKey == null)
				{
					rkSubKey = Registry.LocalMachine.CreateSubKey(stKey);
				}
			}
			catch (Exception e)
			{
				stLastEvent = e.Message;
			}

			return rkSubKey;
		}

		/// <summary>
		/// RemoveRegKey
		/// </summary>
		/// <param name="stKey"></param>
		/// <returns></returns>
		public static bool RemoveRegKey(string stKey)
		{
			bool fReturnValue = false;
			try
			{
				// With throwOnMissingSubKey false, a key that is already gone counts as success.
				// The whole subtree under stKeyRoot is deleted.
				Registry.LocalMachine.DeleteSubKeyTree(stKey, false);
				fReturnValue = true;
			}
			catch (Exception e)
			{
				stLastEvent = e.Message;
			}

			return fReturnValue;
		}
	}
}
