/*
 * Keeps two LiteDB collections, "settings" for key/value pairs and "logs" for queued LogRecord
 * entries, in either a file or a memory stream. Init must run before any other call, because every
 * accessor reads _database, which stays null until Init opens it. Settings are read and written by
 * key. Logs are added by AddRecord, read in batches of 50 by QueryRecordsForUpload, counted, and
 * removed by id once they are sent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using LiteDB;
using log4net;
using log4net.Core;

namespace Lannemex.Weldetro
{
    class DatabaseStore
    {
        private LiteDatabase _database;
        private readonly string _name;
        private readonly string _password;
        private readonly bool _memory;

        public DatabaseStore(string name, string passowrd)
        {
            _name = name;
            _password = passowrd;
            _memory = false;
        }

        public DatabaseStore()
        {
            _name = null;
            _password = null;
            _memory = true;
        }

        private LiteDatabase Database => _database;

        private ILiteCollection<PerferenceRecord> GetSettingsCollection()
        {
            return Database.GetCollection<PerferenceRecord>("settings");
        }

        private ILiteCollection<LogRecord> GetLogsCollection()
        {
            return Database.GetCollection<LogRecord>("logs");
        }

        /// <summary>
        /// Returns defaultValue when the key is missing or holds null. Otherwise the stored object
        /// is cast directly, so a value of another type throws InvalidCastException.
        /// </summary>
        public T GetSettingsValue<T>(string key, T defaultValue)
        {

            var collection = GetSettingsCollection();

            var res = collection.FindOne(x => x.Id == key);
            if (res == null || res.Value == null)
            {
                return defaultValue;
            }
            return (T)res.Value;
        }

        public void SetSettingsValue(string key, object value)
        {
            LoggerUtils.Log.DebugFormat("setting settings item:{0},{1}", key, value.WrapToString());

            var collection = GetSettingsCollection();

            // A null value removes the key instead of storing null, so a later GetSettingsValue
            // returns its default.
            if (value == null)
            {
                collection.DeleteMany(x => x.Id == key);
                return;
            }

            var record = new PerferenceRecord
            {
                Id = key,
                Value = value
            };
            collection.Upsert(record);
        }

        /// <summary>
        /// Takes the first 50 logs in ascending id order. LogUploader reaches the rest by calling
        /// again after each batch is deleted.
        /// </summary>
        public IEnumerable<LogRecord> QueryRecordsForUpload()
        {
            return GetLogsCollection()
                .Find(Query.All(Query.Ascending), 0, 50);
        }

        public int GetRecordsForUploadCount()
        {
            return GetLogsCollection()
                 .Count();
        }


        /// <summary>
        /// Deletes one id at a time; ids that are already gone are ignored.
        /// </summary>
        public void DeleteUploadedRecords(params int[] recordIds)
        {
            var collection = GetLogsCollection();
            foreach (var item in recordIds)
            {
                collection.DeleteMany(x => x.Id == item);
            }
        }



        public int AddRecord(LogRecord record)
        {
            {
                var collection = GetLogsCollection();
                // Insert returns the document's id, which is converted to int here.
                return collection.Insert(record);
            }
        }

        public void Init()
        {
            // The parameterless constructor sets _memory, giving a store that lives only in a
            // MemoryStream and is lost when the process ends.
            if (_memory)
            {
                _database = new LiteDatabase(new MemoryStream());
            }
            else
            {
                var connStr = new ConnectionString
                {
                    Filename = _name
                };
               
                // An empty password leaves the file unencrypted. A nonempty one is used both to
                // open the file and to rebuild it.
                if (!string.IsNullOrEmpty(_password)) {
                    connStr.Password = _password;
                }
               
                try
                {
                    _database = new LiteDatabase(connStr);

                    if (string.IsNullOrEmpty(_password))
                    {
                        // Rebuild runs on every file open, and any failure while opening or
                        // rebuilding lands in the catch below.
                        _database.Rebuild();
                    } else
                    {
                        _database.Rebuild(new LiteDB.Engine.RebuildOptions { Password = _password });
                    }
                    
                }
                catch (Exception e)
                {
                    LoggerUtils.Log.Error($"unable instance database.connString:{connStr}", e);
                    // Deletes the file and reopens an empty one, so queued logs and settings are
                    // lost whenever opening fails; a second failure here is not caught.
                    File.Delete(_name);
                    _database = new LiteDatabase(connStr);

                    LoggerUtils.Log.InfoFormat("recreated database:{0}", _name);
                }
             
            }

            // Runs after both open paths, so in-memory stores get the unique Id indexes too.
            GetSettingsCollection().EnsureIndex(x => x.Id, true);

            GetLogsCollection().EnsureIndex(x => x.Id, true);
        }
    }
}
