/*
 * Copies each row of a jagged byte array into its own block of COM task memory and keeps the block
 * pointers in _pBuff so native code can use them. After native code fills the blocks, Copyto
 * copies them back into caller arrays, or the GetStrting methods read each block as a
 * null-terminated string. Dispose(true) frees every block, so all reads must happen before
 * disposal.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace IGME
{
    internal class Gme_api_help_buffer_array2 : Delegate_helper
    {
        public IntPtr[] _pBuff;


        public Gme_api_help_buffer_array2(byte[][] __Array)
        {
            int size = Marshal.SizeOf(typeof(Byte));
            //转化成指针
            _pBuff = new IntPtr[__Array.Length];
            for (int i = 0; i < __Array.Length; i++)
            {
                // Each block holds exactly the bytes of its row with no terminator added, so the
                // string readers depend on the row itself containing a zero byte.
                _pBuff[i] = Marshal.AllocCoTaskMem(size * __Array[i].Length);
                Marshal.Copy(__Array[i], 0, _pBuff[i], __Array[i].Length);
            }

        }


        protected override void Dispose(bool disposing)
        {
            if (this._disposed)
            {
                return;
            }

            if (disposing)
            {
                for (int i = 0; i < _pBuff.Length; i++)
                {
                    Marshal.FreeCoTaskMem(_pBuff[i]);

                }

                _pBuff = null;
            }

            _disposed = true;
        }

        /// <summary>
        /// Copies back using each caller row's length, so caller rows must be no longer than the
        /// rows passed to the constructor.
        /// </summary>
        public void Copyto(byte[][] __Array)
        {
            for (int i = 0; i < _pBuff.Length; i++)
            {
                Marshal.Copy(_pBuff[i], __Array[i], 0, __Array[i].Length);

            }
        }
        public void Copyto(char[][] __Array)
        {
            for (int i = 0; i < _pBuff.Length; i++)
            {
                Marshal.Copy(_pBuff[i], __Array[i], 0, __Array[i].Length);

            }
        }
        /// <summary>
        /// 自动编码
        /// </summary>
        /// <param name="_list"></param>
        public void GetStrtingAuto(ref List<string> _list)
        {
            for (int i = 0; i < _pBuff.Length; i++)
            {
                _list.Add(Marshal.PtrToStringAuto(_pBuff[i]));

            }
        }

        /// <summary>
        /// ANSI 编码
        /// </summary>
        /// <param name="_list"></param>
        public void GetStrtingAnsi(ref List<string> _list)
        {
            for (int i = 0; i < _pBuff.Length; i++)
            {
                _list.Add(Marshal.PtrToStringAnsi(_pBuff[i]));

            }
        }


    }
}
