/*
 * Checks whether a file carries a valid signature. The static constructor loads a helper DLL from
 * the application directory, but only when the DLL's MD5 matches a fixed hash. It then takes a
 * check function out of the table the DLL fills. VerfySign tries that function first and falls
 * back to WinTrust.VerifyEmbeddedSignature.
 */
using System;
using System.Runtime.InteropServices;

namespace EvroVo.Shell.Helper
{
	public static class SecurityHelper
	{
		public delegate long DelagateInitLibs(ref EXPORT_FUNCS_TABLE funcTable);

		/// <summary>
		/// Marshalled as an int count followed by 256 pointer slots laid out inline; the native
		/// InitLibs export fills these slots.
		/// </summary>
		public struct EXPORT_FUNCS_TABLE
		{
			public int dwCount;

			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
			public IntPtr[] pvFunctions;
		}

		public delegate bool DelagateHas360PESign([MarshalAs(UnmanagedType.LPWStr)] string filename);

		[DllImport("kernel32.dll")]
		public static extern IntPtr LoadLibrary([MarshalAs(UnmanagedType.LPStr)] string lpLibFileName);

		[DllImport("kernel32.dll")]
		public static extern IntPtr GetProcAddress(IntPtr hModule, [MarshalAs(UnmanagedType.LPStr)] string lpProcName);

		[DllImport("kernel32.dll")]
		public static extern bool FreeLibrary(IntPtr hModule);

		private static DelagateHas360PESign Has360PESign;

		/// <summary>
		/// Returns 32 lowercase hex digits: the bytes 0x3A, 0x0F become "3A-0F" from BitConverter
		/// and then "3a0f".
		/// </summary>
		public static string CalculateMD5(string filename)
		{
			using (var md5 = System.Security.Cryptography.MD5.Create())
			{
				using (var stream = System.IO.File.OpenRead(filename))
				{
					var hash = md5.ComputeHash(stream);
					return BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
				}
			}
		}

		/// <summary>
		/// Nothing is loaded when the file is missing or its hash differs; the return value only
		/// reports whether Has360PESign was obtained.
		/// </summary>
		public static bool InitBaseModule()
		{
			var fileName = AppDomain.CurrentDomain.BaseDirectory + "\\360Base.dll";
			bool result = false;

			if (System.IO.File.Exists(fileName))
			{
				result = string.Equals(CalculateMD5(fileName), "3513cccdbf86f168a8d5dfaf8ffb8042");
			}

			if (result)
			{
				var hLib = LoadLibrary(fileName);
				if (hLib != IntPtr.Zero)
				{
					IntPtr fnBase = GetProcAddress(hLib, "InitLibs");

					DelagateInitLibs initLibs = (DelagateInitLibs)Marshal.GetDelegateForFunctionPointer(fnBase, typeof(DelagateInitLibs));
					EXPORT_FUNCS_TABLE t = new EXPORT_FUNCS_TABLE();
					t.dwCount = 256;

					initLibs.Invoke(ref t);
					Has360PESign = (DelagateHas360PESign)Marshal.GetDelegateForFunctionPointer(t.pvFunctions[12], typeof(DelagateHas360PESign));

				}
			}

			return Has360PESign != null;
		}

		static SecurityHelper()
		{
			InitBaseModule();
		}

		/// <summary>
		/// Returns true when either check accepts the file: if Has360PESign is unset or returns
		/// false, the WinTrust result decides.
		/// </summary>
		public static bool VerfySign(string fileName)
		{
			bool b = false;

			if (Has360PESign != null)
			{
				b = Has360PESign(fileName);
			}

			if (!b)
			{
				b = WinTrust.VerifyEmbeddedSignature(fileName);
			}

			return b;
		}
	}
}
