// Stand-in for Dapper.FastCrud's entity mappings (Dapper.FastCrud 2.x is not served): the table from [Table],
// the keys from [Key], the generated key from [DatabaseGenerated(Identity)], a column per plain property.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Reflection;

namespace Dapper.FastCrud
{
    internal class EntityMapping
    {
        private static readonly ConcurrentDictionary<Type, EntityMapping> Mappings = new ConcurrentDictionary<Type, EntityMapping>();

        public string TableName { get; private set; }

        /// <summary>Mapped properties, in declaration order.</summary>
        public IList<PropertyInfo> Properties { get; private set; }

        public IList<PropertyInfo> Keys { get; private set; }

        /// <summary>Properties whose value the database generates.</summary>
        public IList<PropertyInfo> Generated { get; private set; }

        public static EntityMapping For(Type entityType)
        {
            return Mappings.GetOrAdd(entityType, t => new EntityMapping(t));
        }

        public static string Delimit(string name)
        {
            return "\"" + name + "\"";
        }

        private EntityMapping(Type entityType)
        {
            var table = entityType.GetCustomAttribute<TableAttribute>(true);
            TableName = table?.Name ?? entityType.Name;
            // Each readable, writable property of a simple type becomes a column named after the
            // property, and the table takes only TableAttribute.Name. This stub reads neither
            // [Column], [NotMapped] nor the table's Schema, all of which Dapper.FastCrud honours.
            Properties = entityType.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0 && IsSimple(p.PropertyType))
                .OrderBy(p => p.MetadataToken)
                .ToList();
            Keys = Properties.Where(p => p.IsDefined(typeof(KeyAttribute), true)).ToList();
            Generated = Properties.Where(p => p.GetCustomAttribute<DatabaseGeneratedAttribute>(true)?.DatabaseGeneratedOption == DatabaseGeneratedOption.Identity).ToList();
        }

        private static bool IsSimple(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                || type == typeof(DateTime) || type == typeof(DateTimeOffset) || type == typeof(TimeSpan)
                || type == typeof(Guid) || type == typeof(byte[]);
        }

        public PropertyInfo GetProperty(string name)
        {
            var property = Properties.FirstOrDefault(p => p.Name == name);
            if (property == null)
            {
                throw new ArgumentException($"Property '{name}' is not mapped on '{TableName}'.", nameof(name));
            }
            return property;
        }

        public IList<PropertyInfo> RequireKeys()
        {
            if (Keys.Count == 0)
            {
                throw new NotSupportedException($"Entity '{TableName}' has no primary key.");
            }
            return Keys;
        }

        public string ColumnList(IEnumerable<PropertyInfo> properties)
        {
            return string.Join(",", properties.Select(p => Delimit(p.Name)));
        }

        public string Assignments(IEnumerable<PropertyInfo> properties, string separator)
        {
            return string.Join(separator, properties.Select(p => Delimit(p.Name) + "=@" + p.Name));
        }

        /// <summary>Columns written by UPDATE: neither key nor generated.</summary>
        public IEnumerable<PropertyInfo> Updatable
        {
            get { return Properties.Where(p => !Keys.Contains(p) && !Generated.Contains(p)); }
        }
    }
}
