// Stand-in for the Unity engine's serialization as Instantiate and the inspector use it: serialized
// fields are copied into a clone, with references inside the clone pointed at the clone's objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    /// <summary>
    /// Copies serialized fields, and fills them as a new object in the inspector would be.
    /// </summary>
    internal static class Serializer
    {
        private const BindingFlags DeclaredFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>
        /// Clones the original's whole GameObject hierarchy and returns the clone of the original.
        /// </summary>
        internal static Object Instantiate(Object original, Transform parent)
        {
            GameObject source = original is Component component ? component.gameObject : (GameObject)original;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = null;
            EngineHost.Build(() =>
            {
                copy = CopyTree(source, map);
                copy.name = source.name + "(Clone)";
                copy.transform.SetParent(parent, false);
                foreach (KeyValuePair<Object, Object> pair in map)
                {
                    if (pair.Key is Component)
                    {
                        CopyFields(pair.Key, pair.Value, map);
                    }
                }
            });
            return map[original];
        }

        private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            copy._activeSelf = source._activeSelf;
            copy.layer = source.layer;
            copy.tag = source.tag;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component component in source._components)
            {
                if (!(component is Transform) && !component._destroyed)
                {
                    map[component] = copy.Attach(component.GetType());
                }
            }
            foreach (Transform child in source.transform._children)
            {
                Transform childCopy = CopyTree(child.gameObject, map).transform;
                childCopy._parent = copy.transform;
                copy.transform._children.Add(childCopy);
            }
            return copy;
        }

        private static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            for (Type type = source.GetType(); type != typeof(Object) && type != typeof(object); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(DeclaredFields))
                {
                    if (IsSerialized(field))
                    {
                        field.SetValue(target, CopyValue(field.GetValue(source), map));
                    }
                }
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                // A null string, list, array or serializable class is copied as null in this stub,
                // whereas Unity's serialization gives the clone an empty value in its place.
                case null:
                case string _:
                    return value;
                case Object obj:
                    return map.TryGetValue(obj, out Object mapped) ? mapped : obj;
                case UnityEventBase unityEvent:
                    return unityEvent.Copy(map);
                case Array array:
                    Array arrayCopy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                    {
                        arrayCopy.SetValue(CopyValue(array.GetValue(i), map), i);
                    }
                    return arrayCopy;
                case IList list:
                    IList listCopy = (IList)Activator.CreateInstance(list.GetType());
                    foreach (object item in list)
                    {
                        listCopy.Add(CopyValue(item, map));
                    }
                    return listCopy;
            }
            if (value.GetType().IsValueType)
            {
                return value;
            }
            // The copy takes the value's runtime type; Unity, for a field without
            // SerializeReference, builds the field's declared type, so a derived instance becomes
            // the base type there.
            object copy = Activator.CreateInstance(value.GetType(), true);
            CopyFields(value, copy, map);
            return copy;
        }

        /// <summary>
        /// Gives null serialized strings, lists, arrays and serializable classes the empty value that
        /// the inspector gives them.
        /// </summary>
        internal static void FillDefaults(object target, int depth)
        {
            for (Type type = target.GetType(); depth < 8 && type != typeof(Object) && type != typeof(object); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(DeclaredFields))
                {
                    if (!IsSerialized(field) || typeof(Object).IsAssignableFrom(field.FieldType))
                    {
                        continue;
                    }
                    object value = field.GetValue(target);
                    Type fieldType = field.FieldType;
                    if (value == null)
                    {
                        value = fieldType == typeof(string) ? ""
                            : fieldType.IsArray ? Array.CreateInstance(fieldType.GetElementType(), 0)
                            : Activator.CreateInstance(fieldType, true);
                        field.SetValue(target, value);
                    }
                    if (!fieldType.IsValueType && !(value is string) && !(value is IEnumerable))
                    {
                        FillDefaults(value, depth + 1);
                    }
                }
            }
        }

        private static bool IsSerialized(FieldInfo field)
        {
            return !field.IsInitOnly && !field.IsNotSerialized
                && (field.IsPublic || field.IsDefined(typeof(SerializeField), false))
                && IsSerializable(field.FieldType);
        }

        private static bool IsSerializable(Type type)
        {
            if (type.IsArray)
            {
                return type.GetArrayRank() == 1 && IsSerializable(type.GetElementType());
            }
            // A list or array whose elements are themselves lists or arrays passes this check in
            // this stub, while Unity does not serialize such nested collections.
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializable(type.GetGenericArguments()[0]);
            }
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)
                || (type.IsSerializable && !type.IsAbstract && !type.IsInterface && !typeof(Delegate).IsAssignableFrom(type)
                    && (type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null));
        }
    }
}
