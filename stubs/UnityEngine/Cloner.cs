// Stand-in for the Unity engine, written for this project from how its scripts call it: the copy
// that Instantiate makes of a game object, with the fields the engine would save.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace UnityEngine
{
    internal static class Cloner
    {
        /// <summary>
        /// Copies the object, its children and components; references inside the copied hierarchy
        /// point at the copies. Nothing of the copy has woken yet.
        /// </summary>
        internal static GameObject Clone(GameObject source)
        {
            var map = new Dictionary<Object, Object>();
            var made = Scene.Build(() => CloneObject(source, null, map));
            foreach (var go in made)
                go.IsAsset = false;
            foreach (var pair in map.Where(p => p.Key is Component).ToList())
                CopyFields(pair.Key, pair.Value, map);
            return (GameObject)map[source];
        }

        static void CloneObject(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = source.transform is RectTransform ? new GameObject(source.name, typeof(RectTransform)) : new GameObject(source.name);
            copy.ActiveSelf = source.ActiveSelf;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (var component in source.Components.Skip(1))
            {
                var clone = (Component)Activator.CreateInstance(component.GetType(), true);
                copy.Attach(clone);
                map[component] = clone;
            }
            if (parent != null)
                copy.transform.SetParent(parent);
            foreach (var child in source.transform.Children)
                CloneObject(child.gameObject, copy.transform, map);
        }

        static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            for (var type = source.GetType(); type != null && type != typeof(object); type = type.BaseType)
            {
                var builtIn = type.Assembly == typeof(Object).Assembly;
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsNotSerialized || typeof(Delegate).IsAssignableFrom(field.FieldType))
                        continue;
                    if (!builtIn && (field.IsInitOnly || !(field.IsPublic || field.IsDefined(typeof(SerializeField), false))))
                        continue;
                    object value;
                    if (TryCopy(field.GetValue(source), map, out value))
                        field.SetValue(target, value);
                }
            }
        }

        /// <summary>
        /// False for what the engine would not save, which keeps the new object's own value.
        /// </summary>
        static bool TryCopy(object value, Dictionary<Object, Object> map, out object copy)
        {
            copy = value;
            // A null string or null serializable-class field stays null in the copy here, where
            // Unity's serializer gives an empty string or a new instance; any struct is copied
            // whole, though Unity saves only structs marked Serializable.
            if (value == null || value is string || value.GetType().IsValueType)
                return true;
            var obj = value as Object;
            if (obj != null)
            {
                Object mapped;
                if (map.TryGetValue(obj, out mapped))
                    copy = mapped;
                return true;
            }
            var array = value as Array;
            if (array != null)
            {
                var newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (var i = 0; i < array.Length; i++)
                {
                    object item;
                    if (TryCopy(array.GetValue(i), map, out item))
                        newArray.SetValue(item, i);
                }
                copy = newArray;
                return true;
            }
            var type = value.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var element in (IList)value)
                {
                    object item;
                    TryCopy(element, map, out item);
                    list.Add(item);
                }
                copy = list;
                return true;
            }
            if (!type.IsSerializable)
                return false;
            var ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            copy = ctor != null ? ctor.Invoke(null) : FormatterServices.GetUninitializedObject(type);
            CopyFields(value, copy, map);
            return true;
        }
    }
}
