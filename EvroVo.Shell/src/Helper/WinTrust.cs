/*
 * Verifies the Authenticode signature embedded in a file by filling WinVerifyTrust's file-choice
 * structures and calling it once, with no UI and no revocation checks. The file-info block is
 * copied into unmanaged memory because WINTRUST_DATA holds only a pointer to it, and that copy is
 * released after the call whatever its outcome.
 */
using System;
using System.Runtime.InteropServices;

namespace EvroVo.Shell.Helper
{
    /// <summary>
    /// Checks a file's embedded Authenticode signature with wintrust.dll's WinVerifyTrust.
    /// </summary>
    public static class WinTrust
    {
        /// <summary>
        /// Passed as the window handle, it tells WinVerifyTrust that no interactive user is
        /// present.
        /// </summary>
        private static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);

        /// <summary>
        /// WINTRUST_ACTION_GENERIC_VERIFY_V2: verify a file's Authenticode signature.
        /// </summary>
        private static readonly Guid WINTRUST_ACTION_GENERIC_VERIFY_V2 = new Guid("00AAC56B-CD44-11d0-8CC2-00C04FC295EE");

        private const uint WTD_UI_NONE = 2;
        private const uint WTD_REVOKE_NONE = 0;
        private const uint WTD_CHOICE_FILE = 1;
        /// <summary>
        /// With no state action, no verification state is kept, so no closing call is needed after
        /// verifying.
        /// </summary>
        private const uint WTD_STATEACTION_IGNORE = 0;
        private const uint WTD_SAFER_FLAG = 0x100;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private class WINTRUST_FILE_INFO
        {
            /// <summary>
            /// The API reads this size to tell which layout of the structure it was given.
            /// </summary>
            public uint cbStruct = (uint)Marshal.SizeOf(typeof(WINTRUST_FILE_INFO));
            public string pcwszFilePath;
            public IntPtr hFile = IntPtr.Zero;
            public IntPtr pgKnownSubject = IntPtr.Zero;
        }

        [StructLayout(LayoutKind.Sequential)]
        private class WINTRUST_DATA
        {
            public uint cbStruct = (uint)Marshal.SizeOf(typeof(WINTRUST_DATA));
            public IntPtr pPolicyCallbackData = IntPtr.Zero;
            public IntPtr pSIPClientData = IntPtr.Zero;
            public uint dwUIChoice = WTD_UI_NONE;
            public uint fdwRevocationChecks = WTD_REVOKE_NONE;
            public uint dwUnionChoice = WTD_CHOICE_FILE;
            public IntPtr pFile;
            public uint dwStateAction = WTD_STATEACTION_IGNORE;
            public IntPtr hWVTStateData = IntPtr.Zero;
            public IntPtr pwszURLReference = IntPtr.Zero;
            public uint dwProvFlags = WTD_SAFER_FLAG;
            public uint dwUIContext = 0;
        }

        /// <summary>
        /// WINTRUST_DATA is a class, so it marshals by reference as the pointer the native call
        /// expects.
        /// </summary>
        [DllImport("wintrust.dll", ExactSpelling = true, SetLastError = false, CharSet = CharSet.Unicode)]
        private static extern uint WinVerifyTrust(IntPtr hwnd, [MarshalAs(UnmanagedType.LPStruct)] Guid pgActionID, WINTRUST_DATA pWVTData);

        /// <summary>
        /// True only when WinVerifyTrust answers 0: the file carries a valid signature that chains
        /// to a trusted root.
        /// </summary>
        public static bool VerifyEmbeddedSignature(string fileName)
        {
            // A null or empty name fails before any native call.
            if (string.IsNullOrEmpty(fileName))
            {
                return false;
            }
            var fileInfo = new WINTRUST_FILE_INFO { pcwszFilePath = fileName };
            IntPtr pFile = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WINTRUST_FILE_INFO)));
            try
            {
                Marshal.StructureToPtr(fileInfo, pFile, false);
                var data = new WINTRUST_DATA { pFile = pFile };
                return WinVerifyTrust(INVALID_HANDLE_VALUE, WINTRUST_ACTION_GENERIC_VERIFY_V2, data) == 0;
            }
            finally
            {
                // StructureToPtr also allocated an unmanaged copy of the path string, which this
                // frees; it must run before FreeHGlobal releases the block holding that pointer.
                Marshal.DestroyStructure(pFile, typeof(WINTRUST_FILE_INFO));
                Marshal.FreeHGlobal(pFile);
            }
        }
    }
}
