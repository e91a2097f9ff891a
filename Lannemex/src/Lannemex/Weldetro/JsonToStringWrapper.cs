/*
 * Defers JSON serialization of a value until ToString is called, so log calls whose level is
 * disabled skip the work.
 */
using Newtonsoft.Json;

namespace Lannemex.Weldetro
{
    /// <summary>
    /// invoke toString will return json.especilayu for parameters logging
    /// </summary>
    class JsonToStringWrapper
    {
        private readonly object _realObject;
        public JsonToStringWrapper(object realObject)
        {
            _realObject = realObject;
        }

        public override string ToString()
        {
            // A nested wrapper delegates to itself instead of being serialized.
            if (_realObject is JsonToStringWrapper)
            {
                return _realObject.ToString();
            }

            return JsonConvert.SerializeObject(_realObject);
        }
    }
}
