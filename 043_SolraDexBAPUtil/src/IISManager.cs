using System;
using System.DirectoryServices;

namespace SolraDex.BAP.Util
{
    /// <summary>
    /// IIS 虚拟目录管理
    /// </summary>
    public class IISManager
    {
        private string _serverName;
        private DirectoryEntry _iisServer;

        /// <summary>
        /// This is the metabase schema class for virtual directories, used both to find "Root" and
        /// to add children.
        /// </summary>
        public static string VirDirSchemaName = "IIsWebVirtualDir";
        /// <summary>
        /// build a manager class
        /// </summary>
        /// <param name="serverName"> the IIS server name</param>
        public IISManager(string serverName)
        {
            //store the server
            this._serverName = serverName;
        }
        public IISManager()
        {
            this._serverName = "localhost";
        }
        string siteID = "1";

        public string SiteID
        {
            get { return siteID; }
            set { siteID = value; }
        }

        /// <summary>
        /// conncet to the IIS serive to opeation the virtual directory
        /// </summary>
        public void Connect()
        {
            try
            {
                // Builds the ADSI path for the chosen site number, which defaults to 1. The
                // DirectoryEntry binds lazily, so a bad server usually fails at first use and not
                // here.
                this._iisServer = new DirectoryEntry("IIS://" + _serverName + "/W3SVC/"+siteID);
            }
            catch (Exception ex)
            {
                throw new Exception("Could not connect to: " + _serverName, ex);
            }
        }

        /// <summary>
        /// create the web site
        /// </summary>
        /// <param name="siteName"> the web site name</param>
        /// <param name="sitePath"> the web site's physical directionry</param>
        public void CreateWebSite(String siteName, String sitePath)
        {

        }

        /// <summary>
        /// create a virtual directory and map to the real directory
        /// </summary>
        /// <param name="nameDirectory">virtual directory name</param>
        /// <param name="realPath">real physical directory path</param>
        public void CreateVirtualDirectory(string nameDirectory, string realPath)
        {
            
            // Connect must be called first, or _iisServer is null and this line throws.
            DirectoryEntry root = _iisServer.Children.Find("Root", VirDirSchemaName);
            // Every failure, including a name that already exists, is rethrown to the caller
            // wrapped with the directory name.
            try
            {
                DirectoryEntry newDir = root.Children.Add(nameDirectory, VirDirSchemaName);
                // The new directory is given both read and write access, with its path and
                // friendly name taken from the arguments.
                newDir.Properties["AccessRead"][0] = true;
                newDir.Properties["AccessWrite"][0] = true;
                newDir.Properties["Path"][0] = realPath;
                newDir.Properties["AppFriendlyName"][0] = nameDirectory;
                newDir.CommitChanges();
                root.CommitChanges();
                _iisServer.CommitChanges();
            }
            catch (Exception ex)
            {
                throw new Exception("Could not create virtual directory: " + nameDirectory, ex);
            }

        }
        public string ServerName
        {
            get { return this._serverName; }
            set { this._serverName = value; }
        }


    }
}
