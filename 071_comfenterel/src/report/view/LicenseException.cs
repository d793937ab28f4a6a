/*
 * Serializable exception that only carries a message to the base Exception.
 */
using System;

namespace com.fenterel.report.view
{
	/// <summary>
	/// Summary description for LicenseException.
	/// </summary>
	[Serializable]
	public class LicenseException: System.Exception
	{
		public LicenseException(string msg):base( msg )
		{ 
		}
	}
}
