/*
 * Small helpers used across the collector: dictionary reads and writes that treat null as absent,
 * deferred JSON rendering for log arguments, bounded waits, fault logging for tasks, UTF-8 bytes,
 * a WMI first-item lookup and Unix millisecond timestamps. Merge sets the rule that both header
 * and property updates follow, where a null value deletes a key.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Management;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Lannemex.Weldetro
{
    static class Extensions
    {
        public static V TryGetValue<T, V>(this IDictionary<T, V> source, T key, V failback)
        {
            // Returns failback only when the key is missing; a key that is present with a null
            // value returns null.
            if (source.ContainsKey(key))
            {
                return source[key];
            }
            return failback;
        }

        public static void TrySetValue<T, V>(this IDictionary<T, V> source, T key, V value)
        {
            // Null values are skipped, so optional fields simply do not appear in the built
            // dictionary.
            if (value != null)
            {
                source[key] = value;
            }
        }

        public static void CleanNullValues<T, V>(this IDictionary<T, V> source)
        {
            // ToList takes a snapshot of the pairs, so removing keys does not disturb the
            // enumeration.
            foreach (var pair in source.ToList().Where(x => x.Value == null))
            {
                source.Remove(pair.Key);
                LoggerUtils.Log.DebugFormat("remove null value key:{0}", pair.Key);
            }
        }

        public static void Merge<T, V>(this IDictionary<T, V> source, IDictionary<T, V> updates)
        {
            if (updates == null)
            {
                return;
            }

            // Example: {a:1,b:2} merged with {a:null,c:3,d:null} becomes {b:2,c:3}. A null for an
            // existing key deletes that key, and a null for a missing key is ignored.
            foreach (var pair in updates)
            {
                if (source.ContainsKey(pair.Key))
                {
                    if (pair.Value == null)
                    {
                        var oldValue = source[pair.Key];
                        source.Remove(pair.Key);
                        LoggerUtils.Log.DebugFormat("remove exists item:{0},{1}", pair.Key, pair.Value);
                    }
                    else
                    {
                        source[pair.Key] = pair.Value;
                    }
                }
                else
                {
                    if (pair.Value != null)
                    {
                        source.Add(pair.Key, pair.Value);
                    }
                }
            }

        }

        public static JsonToStringWrapper WrapToString(this object toWrap)
        {
            return new JsonToStringWrapper(toWrap);
        }

        public static void WaitOneDebugger(this EventWaitHandle autoResetEvent)
        {
            // A closed handle returns at once instead of throwing on WaitOne.
            if (autoResetEvent.SafeWaitHandle.IsClosed)
            {
                return;
            }

            var logged = false;
            if (!autoResetEvent.SafeWaitHandle.IsClosed)
            {
                LoggerUtils.Log.DebugFormat("waiting handle:{0} to complete.", autoResetEvent);

                logged = true;

            }

            // With a debugger attached the wait has no limit, so pausing does not end it;
            // otherwise it lasts at most 5000 ms. The WaitOne result is discarded, so a caller
            // can't tell a timeout from a signal.
            if (Debugger.IsAttached)
            {

                autoResetEvent.WaitOne();
            }
            else
            {
                autoResetEvent.WaitOne(5000);
            }

            if (logged)
            {
                LoggerUtils.Log.DebugFormat("handle:{0} complete.", autoResetEvent);
            }


        }

        public static Task LogExeception(this Task task)
        {
            // The two flags leave only the faulted case, so only real exceptions are logged. The
            // returned task is this continuation, which ends canceled when the source task
            // succeeds or is canceled.
            return task.ContinueWith(t =>
            {
                LoggerUtils.Log.Error("execute error.", t.Exception);
            }, TaskContinuationOptions.NotOnRanToCompletion | TaskContinuationOptions.NotOnCanceled | TaskContinuationOptions.ExecuteSynchronously);
        }

        public static Task<T> LogExeception<T>(this Task<T> task)
        {
            return task.ContinueWith(t =>
            {
                LoggerUtils.Log.Error("execute error.", t.Exception);

                // When the source task faults, the continuation yields default(T) instead of a
                // result.
                return default(T);

            }, TaskContinuationOptions.NotOnRanToCompletion | TaskContinuationOptions.NotOnCanceled | TaskContinuationOptions.ExecuteSynchronously);
        }


        public static byte[] Utf8Bytes(this string input)
        {
            return Encoding.UTF8.GetBytes(input);
        }

        public static ManagementBaseObject FirstOrDefault(this ManagementObjectCollection collection)
        {
            // Count is checked first, so an empty result returns null without enumerating.
            if (collection == null || collection.Count == 0)
            {
                return null;
            }

            foreach (var item in collection)
            {
                return item;
            }

            return null;
        }


        // 返回毫秒时间戳
        public static long JavaTimeStamp(this DateTime dateTime)
        {
            // ToUniversalTime treats Unspecified values as local time. Example: 1970-01-01
            // 00:00:01 UTC gives 1000.
            return (long)(dateTime.ToUniversalTime() - new DateTime(1970, 1, 1)).TotalMilliseconds;
        }
    }
}
