/*
 * Contract resolver for the offline backups: leaves out the named properties (the BindableObject
 * members of ModelBackup) when a model is written.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace _TALLEMEX.Abstractions.SerializeModelOffline
{
    public class IgnorePropertiesResolver : DefaultContractResolver
    {
        readonly HashSet<string> ignoreProps;

        public IgnorePropertiesResolver(IEnumerable<string> propertyNames)
        {
            ignoreProps = new HashSet<string>(propertyNames);
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty property = base.CreateProperty(member, memberSerialization);
            if (ignoreProps.Contains(property.PropertyName))
                property.Ignored = true;
            return property;
        }
    }
}
