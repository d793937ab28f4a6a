/*
 * Reads, writes, creates and deletes Windows registry keys and values under one hive, chosen when
 * the object is constructed. Each method opens its subkey from that stored root on every call, and
 * CreateKeyPath returns the key it opened to the caller. Methods that open a missing subkey
 * without a null check fail with NullReferenceException, while the two Exists methods turn a
 * missing key into false.
 */
using System;
using System.Data;
using Microsoft.Win32;

namespace SolraDex.Framework.Win32
{
    public class Regedit
    {
        public enum Root
        {
            HKEY_CLASSES_ROOT,
            HKEY_CURRENT_USER,
            HKEY_LOCAL_MACHINE,
            HKEY_USERS,
            HKEY_CURRENT_CONFIG,
            HKEY_PERFORMANCE_DATA
        }

        private RegistryKey rootKey;
        public Regedit(Root root)
        {
            // Maps the enum to the matching predefined hive; a value outside the enum, e.g.
            // (Root)99, falls back to HKEY_CURRENT_USER.
            switch (root)
            {
                case Root.HKEY_CLASSES_ROOT:
                    rootKey = Microsoft.Win32.Registry.ClassesRoot;
                    break;
                case Root.HKEY_CURRENT_USER:
                    rootKey = Microsoft.Win32.Registry.CurrentUser;
                    break;
                case Root.HKEY_LOCAL_MACHINE:
                    rootKey = Microsoft.Win32.Registry.LocalMachine;
                    break;
                case Root.HKEY_USERS:
                    rootKey = Microsoft.Win32.Registry.Users;
                    break;
                case Root.HKEY_CURRENT_CONFIG:
                    rootKey = Microsoft.Win32.Registry.CurrentConfig;
                    break;
                case Root.HKEY_PERFORMANCE_DATA:
                    rootKey = Microsoft.Win32.Registry.PerformanceData;
                    break;
                default:
                    rootKey = Microsoft.Win32.Registry.CurrentUser;
                    break;
            }
        }

        /// <summary>
        /// 获取注册表值
        /// </summary>
        /// <param name="keyPath">注册表项路径</param>
        /// <param name="keyName">注册表项名称</param>
        /// <returns>注册表项名称对应的值</returns>
        public string GetRegValue(string keyPath, string keyName)
        {
            try
            {
                RegistryKey subKey;
                // The key is opened read-only. A missing key or value yields null, so the ToString
                // call throws NullReferenceException, which is rethrown.
                subKey = rootKey.OpenSubKey(keyPath);
                return subKey.GetValue(keyName).ToString();
            }
            catch (Exception ex)
            { throw ex; }
        }

        /// <summary>
        /// 设置注册表值
        /// </summary>
        /// <param name="keyPath">注册表项路径</param>
        /// <param name="keyName">注册表项名称</param>
        /// <param name="keyValue">注册表项对应的值</param>
        public void SetRegValue(string keyPath, string keyName, string keyValue)
        {
            try
            {
                RegistryKey subKey;
                // The key is opened writable, which needs write access, and it must already exist;
                // the value is stored as a string.
                subKey = rootKey.OpenSubKey(keyPath, true);
                subKey.SetValue(keyName, keyValue);
            }
            catch (Exception ex)
            { throw ex; }
        }

        /// <summary>
        /// 创建注册表项，如果已经存在则打开注册表项
        /// </summary>
        /// <param name="keyPath">要创建的注册表项系统路径</param>
        public RegistryKey CreateKeyPath(string keyPath)
        {
            try
            {
                // Creates every missing level of the path, or opens the key if it exists, for
                // writing; the returned key belongs to the caller to close.
                return rootKey.CreateSubKey(keyPath);
            }
            catch (Exception ex)
            { throw ex; }
        }

        /// <summary>
        /// 删除指定的注册表项
        /// </summary>
        /// <param name="keyPath">要删除的注册表项路径</param>
        public void DeleteKeyPath(string keyPath)
        {
            try
            {
                // Deletes only a key that has no subkeys. A key with children throws
                // InvalidOperationException, and a missing key throws ArgumentException.
                rootKey.DeleteSubKey(keyPath);
            }
            catch (Exception ex)
            { throw ex; }
        }

        /// <summary>
        /// 删除指定的注册表项树
        /// </summary>
        /// <param name="keyPath">要删除的注册表项路径</param>
        public void DeleteSubKeyTree(string keyPath)
        {
            try
            {
                // Removes the key and all its descendants at once.
                rootKey.DeleteSubKeyTree(keyPath);
            }
            catch (Exception ex)
            { throw ex; }
        }

        /// <summary>
        /// 删除注册表值
        /// </summary>
        /// <param name="keyPath">注册表路径</param>
        /// <param name="keyName">注册表值名称</param>
        public void DeleteKey(string keyPath, string keyName)
        {
            try
            {
                RegistryKey subKey;
                subKey = rootKey.OpenSubKey(keyPath, true);
                // Removes a named value, not a key; a missing value throws ArgumentException.
                subKey.DeleteValue(keyName);
            }
            catch (Exception ex)
            { throw ex; }
        }
        /// <summary>
        /// 判断注册表项路径是否存在
        /// </summary>
        /// <param name="keyPath">注册表项路径</param>
        public bool KeyPathExists(string keyPath)
        {
            RegistryKey subKey;
            // Returns true exactly when the key opens; lacking read permission throws instead of
            // returning false.
            subKey = rootKey.OpenSubKey(keyPath);
            if (subKey != null)
                return true;
            else
                return false;
        }

        /// <summary>
        /// 判断注册表项路径下是否存在项
        /// </summary>
        /// <param name="keyPath">注册表项路径</param>
        /// <param name="keyName">键名</param>
        public bool KeyExists(string keyPath, string keyName)
        {
            RegistryKey subKey;
            subKey = rootKey.OpenSubKey(keyPath);
            bool flag = false;
            if (subKey != null)
            {
                string[] names = subKey.GetValueNames();
                foreach (string name in names)
                {
                    // The match against the value names is ordinal and case-sensitive, e.g. "Path"
                    // does not match "path"; a missing key path returns false.
                    if (name == keyName)
                        flag = true;
                }
            }
            return flag;
        }
    }
}
