/*
 * Wraps WPF clipboard calls in a retry aspect, since the clipboard can throw when another process
 * holds it open. Calls that return nothing report success as a bool. Calls that return a value
 * hand back the clipboard's result and still throw once all tries fail.
 */
using System;
using System.Windows;

namespace EvroVo.Common.Utils
{
    public static class ClipboardHelper
    {
        /// <summary>
        /// Tries the action up to 3 times (2 retries, 10 ms apart); returns false only when every
        /// try failed.
        /// </summary>
        private static bool SafeOperate(Action action)
        {
            var operateSucess = true;
            AspectExtensions.Retry(AspectF.Define, 10, 2,
            e =>
            {
                AspectExtensions.DoNothing();
            },
            errorLst =>
            {
                operateSucess = false;
            }, CommonHelper.Logger)
            .Do(action);
            return operateSucess;
        }

        /// <summary>
        /// Has no failure callback, so after the last failed try Retry throws its error.
        /// </summary>
        private static TReturn SafeOperate<TReturn>(Func<TReturn> action)
        {
            return AspectExtensions.Retry(AspectF.Define, 10, 2,
            e=>
            {
                AspectExtensions.DoNothing();
            }, CommonHelper.Logger)
            .Return(action);
        }

        public static bool Clear()
        {
            return SafeOperate(Clipboard.Clear);
        }

        public static string GetText()
        {
            return SafeOperate<string>(Clipboard.GetText);
        }

        public static bool ContainsText()
        {
            return SafeOperate<bool>(Clipboard.ContainsText);
        }

        public static bool ContainsData(string formart)
        {
            // The lambda returns a value, so the generic overload is chosen. The result is the
            // clipboard's answer rather than a success flag, and a failure that persists across
            // all tries throws.
            return SafeOperate(() => {
                return Clipboard.ContainsData(formart);
            });
        }

        public static bool SetData(string formart,object data)
        {
            // A statement lambda binds to the Action overload, so this returns whether the write
            // succeeded within the retries.
            return SafeOperate(() => {
                Clipboard.SetData(formart, data);
            });
        }

        public static object GetData(string formart)
        {
            return SafeOperate(() => {
                return Clipboard.GetData(formart);
            });
        }

        public static bool SetDataObject(object data)
        {
            return SafeOperate(() => {
                Clipboard.SetDataObject(data);
            });
        }
    }
}
