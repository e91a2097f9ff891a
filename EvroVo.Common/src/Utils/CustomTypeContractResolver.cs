using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;

namespace EvroVo.Common.Utils
{
    /// <summary>
    /// Serializes objects of a type implementing or deriving from T with T's properties only, e.g.
    /// a model written as the interface the server's JSON follows.
    /// </summary>
    public class CustomTypeContractResolver<T> : DefaultContractResolver
    {
        protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
        {
            return base.CreateProperties(typeof(T).IsAssignableFrom(type) ? typeof(T) : type, memberSerialization);
        }
    }
}
