/*
 * Copies a file between two folders and deletes it from the source. Each path is the folder string
 * joined straight to the file name, so each folder must end with a separator. Any exception
 * becomes a false result.
 */
using System;
using System.IO;

namespace PritaVan.Printer
{
	/// <summary>
	/// File Replicator
	/// </summary>
	public class FileReplicator
	{
		public string stSourcePath;
		public string stDestPath;

		public FileReplicator(string stMySourcePath, string stMyDestPath)
		{
			stSourcePath = stMySourcePath;
			stDestPath = stMyDestPath;
		}

		public bool CopyFile(string stFile)
		{
			bool fReturnValue = true;
			try
			{
				// An existing destination file is left untouched and still counts as success.
				if (File.Exists(stDestPath + stFile) == false)
				{
					File.Copy(stSourcePath + stFile, stDestPath + stFile, false);
				}
			}
			catch (Exception)
			{
				fReturnValue = false;
			}

			return fReturnValue;
		}

		public bool DeleteFile(string stFile)
		{
			bool fReturnValue = true;
			try
			{
				if (File.Exists(stSourcePath + stFile))
				{
					File.Delete(stSourcePath + stFile);
				}
			}
			catch (Exception)
			{
				fReturnValue = false;
			}

			return fReturnValue;
		}
	}
}
