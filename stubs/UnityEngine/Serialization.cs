// A plain stand-in for the Unity engine (not Unity's code): what Unity's serializer does for
// components: fills null fields of [Serializable] classes, and copies serialized fields when
// Instantiate clones a hierarchy, pointing references into the original at their counterparts.
#pragma warning disable SYSLIB0050
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
    static class Serialization {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static bool IsEngine(Type t) { return t.Assembly == typeof(Object).Assembly; }

        static bool IsSerializableClass(Type t) {
            return t.IsClass && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && !t.IsArray && (t.Attributes & TypeAttributes.Serializable) != 0 && !typeof(Delegate).IsAssignableFrom(t);
        }

        static bool IsSerializableType(Type t) {
            // Any value type passes here, while Unity serializes a custom struct only if it is
            // marked [Serializable].
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t)) return true;
            // Nested collections such as int[][] or List<List<int>> pass this check, while Unity
            // does not serialize arrays or lists of arrays or lists.
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            return IsSerializableClass(t);
        }

        // The fields that Unity would serialize, from the type down to (not including) the engine's
        // base classes; engine-declared fields count unless [NonSerialized].
        static IEnumerable<FieldInfo> Fields(Type type) {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType) {
                foreach (FieldInfo f in t.GetFields(Declared)) {
                    if ((f.Attributes & FieldAttributes.NotSerialized) != 0 || f.IsInitOnly && !IsEngine(t)) continue;
                    if (IsEngine(t) || (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializableType(f.FieldType))
                        yield return f;
                }
            }
        }

        internal static void InitFields(object target) {
            foreach (FieldInfo f in Fields(target.GetType())) {
                if (f.GetValue(target) == null && IsSerializableClass(f.FieldType) && !f.FieldType.IsAbstract && !IsEngine(f.DeclaringType)) {
                    object value = Activator.CreateInstance(f.FieldType, true);
                    InitFields(value);
                    f.SetValue(target, value);
                }
            }
        }

        internal static void CopyFields(object source, object target, Dictionary<object, object> map) {
            foreach (FieldInfo f in Fields(source.GetType())) f.SetValue(target, Copy(f.GetValue(source), map));
            var behaviour = source as Behaviour;
            if (behaviour != null) ((Behaviour)target).isEnabled = behaviour.isEnabled;
        }

        static object Copy(object value, Dictionary<object, object> map) {
            if (value == null) return null;
            object mapped;
            if (value is Object) return map.TryGetValue(value, out mapped) ? mapped : value;
            Type t = value.GetType();
            if (t.IsValueType || value is string) return value;
            var d = value as Delegate;
            if (d != null) return d.Target != null && map.TryGetValue(d.Target, out mapped) ? Delegate.CreateDelegate(t, mapped, d.Method) : d;
            var array = value as Array;
            if (array != null) {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(Copy(array.GetValue(i), map), i);
                return copy;
            }
            var list = value as IList;
            if (list != null) {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (object item in list) copy.Add(Copy(item, map));
                return copy;
            }
            if ((t.Attributes & TypeAttributes.Serializable) == 0) return value;
            object instance = Activator.CreateInstance(t, true);
            CopyFields(value, instance, map);
            return instance;
        }
    }
}
