using System.IO;

namespace Source.Provider
{
	/// <summary>
	/// Knows where each snapshot version is kept: version 0 is the file that MetaDataFileName names,
	/// version N the same name with "_N" before its extension.
	/// </summary>
	public class SnapshotManager
	{
		private static SnapshotManager sntMgr = new SnapshotManager();

		private SnapshotManager()
		{
		}

		public static SnapshotManager Instance()
		{
			return sntMgr;
		}

		/// <summary>
		/// Path of a snapshot version.
		/// </summary>
		/// <param name="intVersion">Version number, 0 for the latest.</param>
		/// <returns>Path of the file.</returns>
		public string GetPath(int intVersion)
		{
			string strFileName = System.Configuration.ConfigurationSettings.AppSettings["MetaDataFileName"];
			if (intVersion == 0)
			{
				return strFileName;
			}
			return Path.Combine(Path.GetDirectoryName(strFileName),
				Path.GetFileNameWithoutExtension(strFileName) + "_" + intVersion + Path.GetExtension(strFileName));
		}
	}
}
