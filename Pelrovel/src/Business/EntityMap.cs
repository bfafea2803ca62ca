/*
 * Carries the synced items that have no JSON class of their own (subtasks, comments, contexts,
 * goals, boxes, tags) as name -> value of their mapped scalar properties ([EdmScalarProperty]),
 * named as the entity names them. The key (Id) is the local row's and stays out.
 */
using System;
using System.Collections.Generic;
using System.Data.Objects.DataClasses;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Pelrovel.Business
{
    public class EntityMap
    {
        public static Dictionary<string, object> ToMap(EntityObject item)
        {
            return ScalarProperties(item.GetType(), false).ToDictionary(p => p.Name, p => p.GetValue(item, null));
        }

        /// <summary>
        /// Sets the properties the map names onto a stored entity, or onto a new one (empty key),
        /// which also gets a new key. The values come as the download reads them: as text.
        /// </summary>
        public static T Apply<T>(IDictionary<string, string> map, T item) where T : EntityObject
        {
            foreach (PropertyInfo property in ScalarProperties(typeof(T), false))
            {
                string value;
                if (map.TryGetValue(property.Name, out value))
                {
                    Type type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                    property.SetValue(item, value == null ? null : Convert.ChangeType(value, type, CultureInfo.InvariantCulture), null);
                }
            }
            foreach (PropertyInfo key in ScalarProperties(typeof(T), true))
            {
                if (Guid.Empty.Equals(key.GetValue(item, null)))
                {
                    key.SetValue(item, Guid.NewGuid(), null);
                }
            }
            return item;
        }

        private static IEnumerable<PropertyInfo> ScalarProperties(Type type, bool key)
        {
            return type.GetProperties().Where(p => p.GetCustomAttributes(typeof(EdmScalarPropertyAttribute), false)
                .Cast<EdmScalarPropertyAttribute>().Any(a => a.EntityKeyProperty == key));
        }
    }
}
