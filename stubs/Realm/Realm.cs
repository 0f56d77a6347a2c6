// Stand-in for Realm (Realms, the MongoDB Realm .NET SDK): a small local object store kept in a JSON file
// under Application.persistentDataPath; not the real product.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using UnityEngine;

namespace Realms
{
    /// <summary>
    /// Caches one store per file path, rewrites the whole file after each Write, and turns stored
    /// entries into typed objects only when their type is first asked for.
    /// </summary>
    public class Realm
    {
        static readonly Dictionary<string, Realm> open = new Dictionary<string, Realm>();
        static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            PreferredObjectCreationHandling = JsonObjectCreationHandling.Populate,
            Converters = { new ObjectIdConverter() },
            TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { MapNames } }
        };

        readonly string path;
        // Objects by type name; entries read from the file stay JsonElements until their type is asked for.
        readonly Dictionary<string, List<object>> tables;

        Realm(string path)
        {
            this.path = path;
            tables = File.Exists(path)
                ? JsonSerializer.Deserialize<Dictionary<string, List<object>>>(File.ReadAllText(path))
                : new Dictionary<string, List<object>>();
        }

        public static Realm GetInstance(string databasePath = null)
        {
            string path = Path.Combine(Application.persistentDataPath, (databasePath ?? "default.realm") + ".json");
            if (!open.TryGetValue(path, out Realm realm))
            {
                open[path] = realm = new Realm(path);
            }
            return realm;
        }

        // Tests drop the open stores so the next GetInstance reads the file again, as after a restart.
        public static void Reset()
        {
            open.Clear();
        }

        public IQueryable<T> All<T>() where T : RealmObject
        {
            // Gives a snapshot list, so objects added or removed afterwards are not seen, unlike
            // Realm, whose query results are live.
            return Table(typeof(T)).Cast<T>().ToList().AsQueryable();
        }

        public void Write(System.Action action)
        {
            // No transaction is opened here: if the action throws, nothing is saved but in-memory
            // changes stay, and changes made outside Write are not refused, unlike Realm, which
            // rolls back and throws.
            action();
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonSerializer.Serialize(tables, options));
        }

        // An object with the same Id as a stored one updates the stored one, which is answered.
        public T Add<T>(T obj, bool update = false) where T : RealmObject
        {
            List<object> table = Table(obj.GetType());
            PropertyInfo id = obj.GetType().GetProperty("Id");
            T stored = (T)table.FirstOrDefault(o => Equals(id.GetValue(o), id.GetValue(obj)));
            if (stored == null)
            {
                table.Add(obj);
                return obj;
            }
            if (stored != obj)
            {
                foreach (PropertyInfo property in obj.GetType().GetProperties())
                {
                    if (property.CanWrite)
                    {
                        property.SetValue(stored, property.GetValue(obj));
                    }
                    else if (property.GetValue(stored) is IList list)
                    {
                        list.Clear();
                        foreach (object item in (IList)property.GetValue(obj))
                        {
                            list.Add(item);
                        }
                    }
                }
            }
            return stored;
        }

        public void Remove(RealmObjectBase obj)
        {
            Table(obj.GetType()).Remove(obj);
            obj.IsValid = false;
        }

        List<object> Table(Type type)
        {
            if (!tables.TryGetValue(type.FullName, out List<object> table))
            {
                tables[type.FullName] = table = new List<object>();
            }
            for (int i = 0; i < table.Count; i++)
            {
                if (table[i] is JsonElement element)
                {
                    table[i] = element.Deserialize(type, options);
                }
            }
            return table;
        }

        // Stored field names follow [MapTo], as in a Realm file.
        static void MapNames(JsonTypeInfo info)
        {
            foreach (JsonPropertyInfo property in info.Properties)
            {
                if (property.AttributeProvider?.GetCustomAttributes(typeof(MapToAttribute), true) is [MapToAttribute mapTo])
                {
                    property.Name = mapTo.Mapping;
                }
            }
        }

        // MongoDB.Bson.ObjectId is kept as its string form (ToString / Parse).
        class ObjectIdConverter : JsonConverterFactory
        {
            public override bool CanConvert(Type type) => type.FullName == "MongoDB.Bson.ObjectId";

            public override JsonConverter CreateConverter(Type type, JsonSerializerOptions options) =>
                (JsonConverter)Activator.CreateInstance(typeof(ParseConverter<>).MakeGenericType(type));
        }

        class ParseConverter<T> : JsonConverter<T>
        {
            static readonly MethodInfo parse = typeof(T).GetMethod("Parse", new[] { typeof(string) });

            public override T Read(ref Utf8JsonReader reader, Type type, JsonSerializerOptions options) =>
                (T)parse.Invoke(null, new object[] { reader.GetString() });

            public override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions options) =>
                writer.WriteStringValue(value.ToString());
        }
    }

    public abstract class RealmObjectBase
    {
        [JsonIgnore]
        public bool IsValid { get; internal set; } = true;
    }

    public abstract class RealmObject : RealmObjectBase
    {
    }

    public abstract class EmbeddedObject : RealmObjectBase
    {
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
    public class MapToAttribute : Attribute
    {
        public MapToAttribute(string mapping)
        {
            Mapping = mapping;
        }

        internal string Mapping { get; }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class PreserveAttribute : Attribute
    {
    }
}
