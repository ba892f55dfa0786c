/*
 * Finds installed programs whose registry display name contains a given text and returns their
 * uninstall command lines. GetProgramAndPath reads the native and the Wow6432Node uninstall lists
 * under HKEY_LOCAL_MACHINE, collects matches from each through GetPAP, removes duplicates and
 * throws when nothing matched; filterProcess decides when GetPAP has enough.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using System.Runtime.CompilerServices;

namespace Common.UIFrame.Utils
{
    public class SysUninstall
    {
        /// <summary>
        /// 获取软件程序名称以及卸载路径
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<string> GetProgramAndPath(string runtime, int require = 0)
        {
            string key64 = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall";
            string key = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

            // Either subkey may be missing, then OpenSubKey gives null and GetPAP returns an empty
            // list for it; the using declarations close both keys when the method returns.
            RegistryKey rkLocalMachine = Registry.LocalMachine;
            //打开指定根节点（下面有我所期望的组件名称）
            using RegistryKey rk64 = rkLocalMachine.OpenSubKey(key64);
            using RegistryKey rk = rkLocalMachine.OpenSubKey(key);
            List<string> lst = GetPAP(rk, runtime, require);
            lst.AddRange(GetPAP(rk64, runtime, require));
            //未查找到组件
            if (lst == null || lst.Count == 0)
            {
                throw (new Exception("未查找到组件！"));
            }
            else
            {//返回
                // GroupBy keeps the first occurrence of each string in first-seen order, so a
                // command listed in both views appears once.
                return lst.GroupBy(c => c).Select(c => c.First()).ToList();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<string> GetPAP(RegistryKey rk, string runtime, int require)
        {
            string objectName = string.Empty;
            List<string> lst = new List<string>();
            //开始枚举
            if (rk != null)
            {
                string[] names = rk.GetSubKeyNames();
                foreach (string name in names)
                {
                    using RegistryKey key = rk.OpenSubKey(name);
                    if (key != null)
                    {//获取组件名称
                        objectName = key.GetValue("DisplayName") as string;
                        // Contains is an ordinal, case-sensitive match: runtime "Runtime" finds
                        // "Desktop Runtime" but not "runtime x64".
                        if (objectName != null && objectName.Contains(runtime))
                        {
                            string uninstallPath = key.GetValue("UninstallString") as string;//获取软件路径
                            if (uninstallPath != null && uninstallPath.ToLower().Contains("msiexec"))
                            {
                                continue;//msiexec 卸载 暂不处理
                            }
                            if (string.IsNullOrEmpty(uninstallPath))
                            {
                                continue; //因部分程序可能无法卸载，所以可能可能无卸载程序
                            }

                            // Only commands that run rundll are filtered here, and they stay only
                            // if their text also contains one of the three markers; any other
                            // command passes.
                            if (!uninstallPath.Contains("UNIS")
                                && !uninstallPath.Contains("Uninst")
                                && !uninstallPath.Contains("Uni")
                                && uninstallPath.Contains("rundll"))

                            {
                                continue; //排除奇怪的卸载情况
                            }
                            lst.Add(uninstallPath.Replace("\"", "") + "\n");
                            // The count is per registry key, so with require 0 each key stops
                            // after its first match and the combined result holds at most two
                            // commands; a negative require also stops at the first.
                            if (filterProcess(lst, require))
                            {
                                break;
                            }
                        }
                    }
                }
            }
            return lst;
        }

        static bool filterProcess(List<string> lst, int require)
        {
            return lst != null && lst.Count > require;
        }
    }
}
