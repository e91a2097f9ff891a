/*
 * Checks two native libraries beside the executable against fixed MD5 digests, then loads one of
 * them through Gme_api_help_load so its exports can be resolved. m2 runs Initialize, reads a
 * string through Gme_api_pinvoke._GetM2 and unloads the library in a finally block, so the library
 * stays loaded only for that call. Initialize must come before any export lookup, because lookups
 * use the module handle that LoadDll stores.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Diagnostics;

namespace IGME
{
    internal static class Gme_api_help
    {
        /// <summary>
        /// With isThreadSafe set to false, GetM2 runs on the first read of Value and its result is
        /// cached, so later reads skip the load, call and unload sequence.
        /// </summary>
        public static readonly Lazy<string> m2 = new Lazy<string>(GetM2, false);

        public static uint _AppId = 0;

        private static string GetM2()
        {
            if (!Initialize(0))
                throw (new Exception("init failed."));
            try
            {
                return Gme_api_pinvoke._GetM2();
            }
            finally
            {
                UnInitialize();
            }
        }

        /// <summary>
        /// Cuts the executable's full path at its last backslash and appends the DLL name, e.g.
        /// C:\app\run.exe gives C:\app\midtest.dll.
        /// </summary>
        public static string GetSDKPath()
        {
            System.String str = "";
            System.String strDll = "";
            strDll = "midtest.dll";

            str = Process.GetCurrentProcess().MainModule.FileName;
            int num = str.LastIndexOf('\\');
            str = str.Substring(0, num);
            str += "\\";
            str += strDll;

            return str;
        }

        private readonly static bool _bInited = false;

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="appid">开发者申请的APPID</param>
        /// <returns></returns>
        public static bool Initialize(UInt32 appid)
        {
            _AppId = appid;

            if (_bInited)
                return true;

            // The hash check runs before LoadDll, so a library whose bytes differ from the
            // expected digest throws IOException and is never loaded.
            CheckLibrary();
            Gme_api_help_load.LoadDll(GetSDKPath());

            return true;
        }

        public static bool UnInitialize()
        {
            Gme_api_help_load.UnLoadDll();

            return true;
        }

        private static void CheckLibrary()
        {
            //获取当前进程对象
            String folder = Process.GetCurrentProcess().MainModule.FileName;
            folder = new FileInfo(folder).DirectoryName;
            Dictionary<string, string> md5dic = new Dictionary<string, string>()
            {
                { folder + "\\midtest.dll", "049300efff64f34c6efbd3736152f505" },
                { folder + "\\360Base.dll", "3513cccdbf86f168a8d5dfaf8ffb8042" }
            };
            foreach (KeyValuePair<string, string> kv in md5dic)
            {
                using (FileStream file = File.OpenRead(kv.Key))
                {
                    MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
                    md5.ComputeHash(file);
                    // Each hash byte becomes two lowercase hex digits, e.g. 0xAB,0x01 gives
                    // "ab01", making 32 characters for an MD5 digest.
                    string md5str = BitConverter.ToString(md5.Hash).Replace("-", string.Empty).ToLowerInvariant();
                    if (!md5str.Equals(kv.Value, StringComparison.OrdinalIgnoreCase))
                    {
                        throw new IOException("bad file:" + kv.Key);
                    }
                }
            }
        }
    }
}
