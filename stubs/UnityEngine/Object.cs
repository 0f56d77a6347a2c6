// Stand-in for UnityEngine.Object (Unity engine): fake null, Instantiate, Destroy; not the real Unity.
#pragma warning disable CS0660, CS0661, SYSLIB0050
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class SerializeField : Attribute
    {
    }

    public class Object
    {
        internal static readonly List<Object> Registry = new List<Object>();
        internal static readonly List<Object> PendingDestroy = new List<Object>();
        internal bool destroyed;
        private string objectName = "";

        public virtual string name
        {
            get => objectName;
            set => objectName = value;
        }

        internal virtual bool IsLive => false;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed;
            bool bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static void Destroy(Object obj)
        {
            if (!(obj is null))
            {
                PendingDestroy.Add(obj);
            }
        }

        /// <summary>
        /// A non-root target silently marks its root here; Unity logs a warning when given an
        /// object that is not a root.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? ((Component)target).gameObject;
            go.transform.root.gameObject.dontDestroyOnLoad = true;
        }

        public static T FindFirstObjectByType<T>() where T : Object
        {
            return FindAllLive<T>().FirstOrDefault(o => (o as GameObject ?? (o as Component).gameObject).activeInHierarchy);
        }

        internal static List<T> FindAllLive<T>() where T : Object
        {
            return Registry.OfType<T>().Where(o => o.IsLive).ToList();
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Clone(original, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return Clone(original, parent, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Clone(original, null, (position, rotation));
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return Clone(original, parent, (position, rotation));
        }

        private static T Clone<T>(T original, Transform parent, (Vector3, Quaternion)? pose) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject root = CloneTree(source, map);
            root.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component)
                {
                    CopyFields(pair.Key, pair.Value, map);
                }
            }
            if (pose == null)
            {
                root.transform.localPosition = parent == null ? source.transform.position : source.transform.localPosition;
                root.transform.localRotation = parent == null ? source.transform.rotation : source.transform.localRotation;
            }
            root.transform.SetParent(parent, false);
            if (pose != null)
            {
                root.transform.SetPositionAndRotation(pose.Value.Item1, pose.Value.Item2);
            }
            foreach (GameObject clone in map.Values.OfType<GameObject>())
            {
                clone.isPrefab = false;
            }
            PlayerLoop.SyncTree(root);
            return (T)map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(source.name, source.transform.GetType());
            clone.isPrefab = true;
            clone.activeSelf = source.activeSelf;
            clone.tag = source.tag;
            map[source] = clone;
            map[source.transform] = clone.transform;
            foreach (Component component in source.components.Skip(1))
            {
                map[component] = clone.AddComponent(component.GetType());
            }
            foreach (Transform child in source.transform)
            {
                CloneTree(child.gameObject, map).transform.SetParent(clone.transform, false);
            }
            return clone;
        }

        private static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            for (Type type = source.GetType(); type != typeof(Object) && type != typeof(object); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = field.IsPublic ? (field.Attributes & FieldAttributes.NotSerialized) == 0 : field.IsDefined(typeof(SerializeField));
                    if (serialized && !field.IsInitOnly && IsSerializable(field.FieldType))
                    {
                        field.SetValue(target, CloneValue(field.GetValue(source), map));
                    }
                }
            }
        }

        private static bool IsSerializable(Type type)
        {
            if (type.IsArray)
            {
                // Arrays of arrays and lists of lists pass this check here, though Unity's
                // serializer does not serialize collections of collections.
                return type.GetArrayRank() == 1 && IsSerializable(type.GetElementType());
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializable(type.GetGenericArguments()[0]);
            }
            // Any value type passes here, so nullable and other non-serializable structs are
            // copied; Unity serializes only primitives, enums, its own structs and structs marked
            // Serializable.
            return type.IsValueType || type == typeof(string) || typeof(Object).IsAssignableFrom(type)
                || typeof(Events.UnityEventBase).IsAssignableFrom(type)
                || type.IsClass && !type.IsAbstract && (type.Attributes & TypeAttributes.Serializable) != 0 && !(type.Namespace ?? "").StartsWith("System");
        }

        private static object CloneValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                case string _:
                case ValueType _:
                    return value;
                case Object o:
                    return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case Events.UnityEventBase e:
                    return e.CloneRemapped(o => map.TryGetValue(o, out Object m) ? m : o);
                case Array array:
                    Array newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                    {
                        newArray.SetValue(CloneValue(array.GetValue(i), map), i);
                    }
                    return newArray;
                case IList list:
                    IList newList = (IList)Activator.CreateInstance(list.GetType());
                    foreach (object item in list)
                    {
                        newList.Add(CloneValue(item, map));
                    }
                    return newList;
                default:
                    object copy = Activator.CreateInstance(value.GetType(), true);
                    CopyFields(value, copy, map);
                    return copy;
            }
        }
    }
}
