/*
 * Wraps the Windows LoadLibrary, GetProcAddress and FreeLibrary calls around one static module
 * handle. LoadDll sets the handle, either by loading a file or by taking one that is already
 * loaded. LoadFun resolves exports against that handle, and UnLoadDll releases it and sets it back
 * to zero. The handle is static and shared with the derived Gme_api_pinvoke, so only one library
 * is current at a time.
 */
using System;
using System.Runtime.InteropServices;

namespace IGME
{
    internal class Gme_api_help_load
    {
        /// <summary>
        /// Zero means no library is loaded, and the single-argument LoadFun throws when it finds
        /// zero here.
        /// </summary>
        private static IntPtr hModule = IntPtr.Zero;
        [DllImport("kernel32", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "LoadLibrary")]
        private static extern IntPtr LoadLibrary(
            [MarshalAs(UnmanagedType.LPWStr)] string lpFileName
            );

        [DllImport("kernel32", CallingConvention = CallingConvention.StdCall, EntryPoint = "GetProcAddress")]
        private static extern IntPtr GetProcAddress(
            IntPtr hModule,
            [MarshalAs(UnmanagedType.LPStr)] string lpProcName
            );

        [DllImport("kernel32", SetLastError = true, CallingConvention = CallingConvention.StdCall, EntryPoint = "FreeLibrary")]
        private static extern bool FreeLibrary(IntPtr hModule);

        /// <summary>
        /// 加载DLL文件
        /// </summary>
        /// <param   name="lpFileName"></param>
        public static void LoadDll(string lpFileName)
        {
            hModule = LoadLibrary(lpFileName);
            if (hModule == IntPtr.Zero)
                throw (new Exception("can not load file:" + lpFileName + "."));
        }

        /// <summary>
        /// Takes a handle obtained elsewhere; UnLoadDll later passes that handle to FreeLibrary.
        /// </summary>
        public static void LoadDll(IntPtr HMODULE)
        {
            if (HMODULE == IntPtr.Zero)
                throw (new Exception("null handle"));
            hModule = HMODULE;
        }

        /// <summary>
        /// 获取DLL中方法的地址
        /// </summary>
        /// <param name="lpProcName"></param>
        /// <returns></returns>
        public static System.IntPtr LoadFun(string lpProcName)
        {
            IntPtr result = IntPtr.Zero;
            if (hModule == IntPtr.Zero)
                throw (new Exception("null handle"));
            // GetProcAddress returns zero when the export does not exist, and the caller receives
            // that zero rather than an exception.
            result = GetProcAddress(hModule, lpProcName);
            return result;
        }

        /// <summary>
        /// 加载DLL中的某个方法
        /// </summary>
        /// <param name="lpFileName"></param>
        /// <param name="lpProcName"></param>
        /// <returns></returns>
        public static System.IntPtr LoadFun(string lpFileName, string lpProcName)
        {
            IntPtr result = IntPtr.Zero;
            IntPtr module = LoadLibrary(lpFileName);
            if (module == IntPtr.Zero)
                throw (new Exception("can not find file：" + lpFileName + "."));
            result = GetProcAddress(module, lpProcName);
            return result;
        }

        /// <summary>
        /// 释放DLL文件
        /// </summary>
        public static void UnLoadDll()
        {
            FreeLibrary(hModule);
            hModule = System.IntPtr.Zero;
        }
    }
}
