namespace SolraDex.DataMoveObbevik.Data
{
	/// <summary>
	/// Defines constants values used in all DLL.
	/// </summary>
	public class AppVariable
	{	public AppVariable()
		{}

		/// <summary>
		/// Result codes of the archive tool.
		/// </summary>
		public enum RARError
		{
			/// <summary>
			/// All went OK.
			/// </summary>
			Success =0,

			/// <summary>
			/// Minor problems occurred while executing (e.g., a file 
			/// doesn't exist or cannot be accessed).
			/// </summary>
			Warning = 1,

			/// <summary>
			/// Fatal error occurs (e.g., corrupt Rar/Zip file format
			/// or inconsisten structure).  '' calls will generally
			/// fail, and processing must stop.
			/// </summary>
			deadlinessWarning= 2,

			/// <summary>
			///	File failed CRC.  The extractions have been executed,
			///but resulting files are corrupt.
			/// </summary>
			CRCWarning = 3,

			/// <summary>
			///	Attempt to modify an archive previously locked by the
			///	user.
			/// </summary>
			EditLockFileWarning= 4,

			/// <summary>
			///	Unknown error during Write or '' operation
			/// </summary>
			WriteWrong= 5,

			/// <summary>
			///	Opening of file failed, malformed file name or
			///  file not found.
			/// </summary>
			FileOpenWrong= 6,

			/// <summary>
			///	Invalid command line argument.
			/// </summary>
			CommondWrong= 7,

			/// <summary>
			///	Insufficient memory.
			/// </summary>
			MemoryError= 8,

			/// <summary>
			///	Failed to create archive file.  This might occur because
			///	an archive with the name already exists, or because the
			///	disk is full or write-protected, or because there is an
			///	existing directory that has the same name.
			/// </summary>
			FileCreateError =9,

			/// <summary> 
			///	The operation was canceled by the user.
			/// </summary>
			UserInterrupt = 255
		}

		/// <summary>
		/// Contains all system names.
		/// </summary>
		public enum SystemType
		{
			/// <summary>
			/// CNGP system.
			/// </summary>
			WW= 1,

			/// <summary>
			/// DWZX system.
			/// </summary>
			BN= 2
		}
	}
}
