/*
 * Reads, writes, deletes and looks up Windows registry values under HKEY_LOCAL_MACHINE or
 * HKEY_CURRENT_USER, opening the given subkey path on each call. The readers and the lookup turn
 * any failure into an empty string or false, and the deleters swallow every exception. The writers
 * let exceptions propagate.
 */
using System;

using Microsoft.Win32;

namespace Evritra.TELREVEX.IA.Pub
{
	/// <summary>
	/// 读写注册表信息
	/// </summary>
	public class RegistryData
	{
		/// <summary>
		/// 读取HKLM注册表内容
		/// </summary>
		/// <param name="name">名称</param>
		/// <param name="dir">目录</param>
		/// <returns>信息</returns>
		public static string GetRegistryDataHKLM(string name , string dir)
		{
			try
			{
				//分支
				RegistryKey myKey = Registry.LocalMachine;
				// OpenSubKey returns null for a missing path and GetValue returns null for a
				// missing name; either case throws on the next call, which the catch turns into an
				// empty string.
				RegistryKey key = myKey.OpenSubKey(dir);
				string keyValue = key.GetValue(name).ToString();
				return keyValue;
			}
			catch
			{
				return "";
			}
		}

		/// <summary>
		/// 读取HKCU注册表内容
		/// </summary>
		/// <param name="name">名称</param>
		/// <param name="dir">目录</param>
		/// <returns>信息</returns>
		public static string GetRegistryDataHKCU(string name , string dir)
		{
			try
			{
				//分支
				RegistryKey myKey = Registry.CurrentUser;
				// As in the HKLM reader, a missing path or value ends in the catch and returns an
				// empty string.
				RegistryKey key = myKey.OpenSubKey(dir);
				string keyValue = key.GetValue(name).ToString();		
				return keyValue;
			}
			catch
			{
				return "";
			}
		}

		/// <summary>
		/// 写HKLM注册表
		/// </summary>
		/// <param name="name">名称</param>
		/// <param name="keyValue">信息</param>
		/// <param name="dir">目录</param>
		public static void WriteRegistryHKLM(string name , string keyValue , string dir)
		{
			//分支
			RegistryKey myKey = Registry.LocalMachine;

			// CreateSubKey opens the path for writing or creates it along with any missing parent
			// keys; the value is stored as a string, and errors such as lacking rights are not
			// caught.
			RegistryKey key =  myKey.CreateSubKey(dir);

			key.SetValue(name, keyValue);
		}

		/// <summary>
		/// 写HKCU注册表
		/// </summary>
		/// <param name="name">名称</param>
		/// <param name="keyValue">信息</param>
		/// <param name="dir">目录</param>
		public static void WriteRegistryHKCU(string name , string keyValue , string dir)
		{
			//分支
			RegistryKey myKey = Registry.CurrentUser;

			// Same as the HKLM writer, under the current user's hive.
			RegistryKey key =  myKey.CreateSubKey(dir);

			key.SetValue(name, keyValue);
		}

		/// <summary>
		/// 删除HKLM注册表项
		/// </summary>
		/// <param name="name">名称</param>
		/// <param name="dir">目录</param>
		public static void DeleteRegistryHKLM(string name , string dir)
		{
			try
			{
				//分支
				RegistryKey myKey = Registry.LocalMachine;

				// The key is opened writable (second argument true) so DeleteValue can run;
				// deleting only a name found in GetValueNames avoids an exception for a missing
				// value.
				RegistryKey key = myKey.OpenSubKey(dir,true);
					
				string[] keyNames = key.GetValueNames();
					
				// The match is an exact, case-sensitive comparison, so a value whose name differs
				// only in case is left in place.
				foreach(string keyName in keyNames)
				{
					if(keyName == name)
					{
						key.DeleteValue(name);
					}
				}
			}
			catch(Exception e)
			{
				string strMsg = e.Message;
			}		
		}

		/// <summary>
		/// 删除HKCU注册表项
		/// </summary>
		/// <param name="name">名称</param>
		/// <param name="dir">目录</param>
		public static void DeleteRegistryHKCU(string name , string dir)
		{
			try
			{
				//分支
				RegistryKey myKey = Registry.CurrentUser;

				// Same approach as the HKLM deleter; a missing path makes key null and the catch
				// silently ends the call.
				RegistryKey key = myKey.OpenSubKey(dir,true);
					
				string[] keyNames = key.GetValueNames();
					
				foreach(string keyName in keyNames)
				{
					if(keyName == name)
					{
						key.DeleteValue(name);
					}
				}
			}
			catch(Exception e)
			{
				string strMsg = e.Message;
			}		
		}

		/// <summary>
		/// 删除HKLM注册表项
		/// </summary>
		/// <param name="dir">目录</param>
		public static void DeleteRegistryAllHKLM(string dir)
		{
			try
			{
				//分支
				RegistryKey myKey = Registry.LocalMachine;

				RegistryKey key = myKey.OpenSubKey(dir,true);
					
				// Every value directly in the key is deleted; subkeys and their values are
				// untouched.
				string[] keyNames = key.GetValueNames();
					
				foreach(string keyName in keyNames)
				{
					key.DeleteValue(keyName);
				}
			}
			catch(Exception e)
			{
				string strMsg = e.Message;
			}		
		}



		/// <summary>
		/// 查找HKLM注册表项
		/// </summary>
		/// <param name="name">名称</param>
		/// <param name="dir">目录</param>
		public static bool FindRegistryKeyHKLM(string name , string dir)
		{
			try
			{
				bool bRet = false;

				//分支
				RegistryKey myKey = Registry.LocalMachine;

				RegistryKey key = myKey.OpenSubKey(dir);
					
				// Looks among subkey names, not value names, using a case-sensitive comparison; a
				// missing path makes key null and the catch returns false.
				string[] keyNames = key.GetSubKeyNames();
					
				foreach(string keyName in keyNames)

				{
					if(keyName == name)
					{
						bRet = true;
						return bRet;
					}
				}
				return bRet;
			}
			catch
			{
				return false;
			}		
		}
	}
}
