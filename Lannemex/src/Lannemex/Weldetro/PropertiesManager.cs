/*
 * Keeps the properties dictionary in memory and saves each change to DatabaseStore under
 * "properties". OnInit loads the saved dictionary, drops null values and applies the initial pairs
 * through Update. Update merges a copy using the null-deletes rule and replaces the field only
 * after saving.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using Crc32C;
using static IGME.Gme_api_help;
using log4net;
using Newtonsoft.Json;

namespace Lannemex.Weldetro
{
    class PropertiesManager
    {
        private readonly DatabaseStore _databaseStore;
        private IDictionary<string, object> _properties = new Dictionary<string, object>();

        public PropertiesManager(DatabaseStore databaseStore)
        {
            _databaseStore = databaseStore;
        }

        public void Update(IDictionary<string, object> updates)
        {
            // Skips when every update pair already exists with an equal value, or when asked to
            // clear a set that is already empty.
            if ((updates == null && _properties.Count == 0)
                || (updates != null) && _properties.Intersect(updates).Count() == updates.Count)
            {
                LoggerUtils.Log.DebugFormat("no need to update properties:{0}", updates.WrapToString());
                return;
            }


            var newProperties = new Dictionary<string, object>();
            // A null updates argument saves and keeps an empty dictionary, clearing all
            // properties.
            if (updates != null)
            {

                newProperties = new Dictionary<string, object>(_properties);

                newProperties.Merge(updates);

            }
            else
            {
                LoggerUtils.Log.DebugFormat("will clear properties:{0}", _properties.WrapToString());
            }

            _databaseStore.SetSettingsValue("properties", newProperties);

            _properties = newProperties;

            LoggerUtils.Log.InfoFormat("store properties:{0}", _properties.WrapToString());
        }

        public IDictionary<string, object> Properties => _properties;

        public void OnInit(IDictionary<string, object> initPairs)
        {
            var pairs = _databaseStore.GetSettingsValue("properties", new Dictionary<string, object>());
            pairs.CleanNullValues();
            _properties = pairs;

            // A null initPairs clears the loaded properties, unless none were saved.
            Update(initPairs);
        }

    }
}
