/*
 * Grants and reads Windows access rights on a directory. SetRight adds an allow rule for a user,
 * built from letter codes. The two getters walk the directory's explicit and inherited rules,
 * resolved to account names, and report only rules that include read access.
 */
using System;
using System.Linq;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace SolraDex.Framework.IO
{
    public static class FileRight
    {
        public static void SetRight(string path, string userName, string userRight)
        {

            // Each letter found anywhere in userRight, matched case-sensitively, adds a right:
            // "RW" gives Read|Write and "F" gives FullControl. A string with none of R, C, F or W
            // gives an empty set.
            FileSystemRights Rights = new FileSystemRights();
            if (userRight.IndexOf("R") >= 0)
            {
                Rights |= FileSystemRights.Read;
            }
            if (userRight.IndexOf("C") >= 0)
            {
                Rights |= FileSystemRights.ChangePermissions;
            }
            if (userRight.IndexOf("F") >= 0)
            {
                Rights |= FileSystemRights.FullControl;
            }
            if (userRight.IndexOf("W") >= 0)
            {
                Rights |= FileSystemRights.Write;
            }      
            
            bool isModified;
            DirectoryInfo dirInfo = new DirectoryInfo(path);
            DirectorySecurity dirSecurity = dirInfo.GetAccessControl();

            InheritanceFlags InheritanceFlags = InheritanceFlags.None;
            // The rule is inherited by subfolders and files. ModifyAccessRule changes only the
            // in-memory security object, which SetAccessControl then writes back to the directory.
            InheritanceFlags = InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit;

            FileSystemAccessRule FSAccessRule = new FileSystemAccessRule(userName, Rights, InheritanceFlags, PropagationFlags.None, AccessControlType.Allow);
            dirSecurity.ModifyAccessRule(AccessControlModification.Add, FSAccessRule, out isModified);
            dirInfo.SetAccessControl(dirSecurity);

        }

        public static string GetAllAccountRight(string path)
        {

            DirectorySecurity ds = Directory.GetAccessControl(path, AccessControlSections.All);
            string _Right = string.Empty;
            foreach (FileSystemAccessRule fsar in ds.GetAccessRules(true, true, typeof(NTAccount)))
            {
                // Entries take the form account:rights, joined by '|', with the final separator
                // trimmed.
                if ((fsar.FileSystemRights & FileSystemRights.Read) != 0)
                {
                    _Right += fsar.IdentityReference + "" + ":" + fsar.FileSystemRights + "|";
                }
            }
            _Right = _Right.TrimEnd(new char[] { '|' });
            return _Right;

        }

        public static string GetRightByAccount(string path, string account)
        {

            DirectorySecurity ds = Directory.GetAccessControl(path, AccessControlSections.All);
            string _Right = string.Empty;
            foreach (FileSystemAccessRule fsar in ds.GetAccessRules(true, true, typeof(NTAccount)))
            {
                if ((fsar.FileSystemRights & FileSystemRights.Read) != 0)
                {
                    // The account matches as a case-insensitive substring of the identity, so
                    // several rules can match; their rights text is appended with no separator.
                    if (fsar.IdentityReference.ToString().IndexOf(account, StringComparison.OrdinalIgnoreCase) != -1)
                    {
                        _Right += fsar.FileSystemRights;
                    } 

                }
            }

            _Right.TrimEnd(new char[] { '|' });
            return _Right;


        }
    }
}
