/*
 * Holds a zero-filled unmanaged buffer for native calls and reads it back as marshaled structures
 * or as a null-terminated string; Dispose or the finalizer frees it once.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace IGME
{
    class Delegate_helper : IDisposable
    {
        protected  bool _disposed;
        /// <summary>
        /// 销毁资源对象。
        /// </summary>
        public void Dispose()
        {
            Dispose(true); //不为实际终结器，释放托管资源
            GC.SuppressFinalize(this); // 忽略调用终结器
        }
        protected virtual void Dispose(bool disposing)
        {
           
        }
     }
    class Gme_api_help_buffer : Delegate_helper
    {
        private readonly uint _len;
        public IntPtr _pBuff;
        public Gme_api_help_buffer(uint nLen)
        {
            // AllocHGlobal does not clear memory, so each byte is zeroed below.
            _pBuff = Marshal.AllocHGlobal((IntPtr)nLen);
            _len = nLen;
            for (int i = 0; i < _len; i++)
            {
                Marshal.WriteByte(_pBuff, i, 0);
            }


        }
        ~Gme_api_help_buffer()
        {
            Dispose(false);
        }

        /// <summary>
        /// Frees the block on both the Dispose and finalizer paths; _disposed prevents a second
        /// free.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_disposed)
                return;

            Marshal.FreeHGlobal(_pBuff);
            _disposed = true; // 标记资源已被释放
        }

        public void Copyto<T>(T[] poutBuff, uint nlen)
        {
            // Clamps the count to whole elements that fit, e.g. a 10-byte buffer read as int
            // yields at most 2.
            if (nlen > _len / (uint)Marshal.SizeOf(typeof(T)))
            {
                nlen = _len / (uint)Marshal.SizeOf(typeof(T));
            }
            int nStruct = Marshal.SizeOf(typeof(T));
            // Text must be read with the string getters instead.
            if (typeof(T) == typeof(char))
            {
                throw new Exception("string类的buffer请使用gme_api_help_buffer.GetStrtingAuto/GetStrtingAnsi");
            }
            for (int i = 0; i < nlen; i++)
            {
                // Element i starts nStruct * i bytes into the block.
                IntPtr Curr = new IntPtr(((IntPtr) _pBuff).ToInt64() + nStruct*i);

                poutBuff[i] = (T)Marshal.PtrToStructure(Curr, typeof(T));
            }
        }


        public string GetStrtingAuto()
        {
            // Reads up to the first null character.
            return Marshal.PtrToStringAuto(_pBuff);
        }
        public string GetStrtingAnsi()
        {
            return Marshal.PtrToStringAnsi(_pBuff);
        }
    }
}
