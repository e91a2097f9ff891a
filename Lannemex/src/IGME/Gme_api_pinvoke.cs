/*
 * Calls exports of the loaded library by name. Get_fun_addr resolves an address through LoadFun
 * and caches it in _funlist. Each wrapper then turns the address into a StdCall delegate and reads
 * the returned pointer as a string. A missing export yields an empty string.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace IGME
{
    internal class Gme_api_pinvoke : Gme_api_help_load
    {
        private static Dictionary<string, IntPtr> _funlist = new Dictionary<string, IntPtr>();

        private static readonly object locker_ = new object();

        public static string _GetMid()
        {
            IntPtr ptr = Get_fun_addr("GetMid");
            if (ptr != IntPtr.Zero)
            {
                GetMid _GetMid = (GetMid)Marshal.GetDelegateForFunctionPointer(ptr, typeof(GetMid));

                // PtrToStringAuto copies the native null-terminated string into a new managed
                // string.
                return Marshal.PtrToStringAuto(_GetMid());
            }
            return "";
        }

        public static string _GetM2()
        {
            IntPtr ptr = Get_fun_addr("GetM2");
            if (ptr != IntPtr.Zero)
            {
                GetM2 _GetM2 = (GetM2)Marshal.GetDelegateForFunctionPointer(ptr, typeof(GetM2));

                return Marshal.PtrToStringAuto(_GetM2());
            }
            return "";
        }

        #region 回调函数

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate IntPtr GetM2();

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate IntPtr GetMid();

        #endregion 回调函数

        #region 函数地址查询

        /// <summary>
        /// Zero addresses are cached as well, so a missing export is looked up only once.
        /// </summary>
        private static IntPtr Get_fun_addr(string funName)
        {
            if (_funlist.ContainsKey(funName))
            {
                return _funlist[funName];
            }
            else
            {
                IntPtr p = Gme_api_help_load.LoadFun(funName);
                lock (locker_)
                {
                    _funlist[funName] = p;
                }
                return p;
            }
        }

        #endregion 函数地址查询
    }
}
