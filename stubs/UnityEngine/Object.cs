// Stand-in for Unity's API: UnityEngine.Object (fake null, Destroy, Instantiate, Find*).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;

namespace UnityEngine
{
    public class Object
    {
        private static int _nextInstanceId;
        private int _instanceId;
        private string _name = "";
        internal bool _isDestroyed;

        public Object()
        {
            _instanceId = Interlocked.Increment(ref _nextInstanceId);
        }

        public virtual string name
        {
            get => _name;
            set => _name = value;
        }

        /// <summary>
        /// Returns only the name. Unity's Object.ToString adds the type in parentheses, as in "Cube
        /// (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() => name;

        public override int GetHashCode() => _instanceId;

        public override bool Equals(object other)
        {
            if (other is Object o)
            {
                return this == o;
            }
            return other == null && _isDestroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a._isDestroyed;
            bool bNull = b is null || b._isDestroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        // Copy used by Instantiate for objects that are neither GameObjects nor Components.
        internal virtual Object CloneAsset()
        {
            Object copy = (Object)MemberwiseClone();
            copy._instanceId = Interlocked.Increment(ref _nextInstanceId);
            copy._isDestroyed = false;
            copy._name = _name + "(Clone)";
            return copy;
        }

        public static void Destroy(Object obj, float t = 0f) => Engine.ScheduleDestroy(obj, t);

        public static void DontDestroyOnLoad(Object target) => Engine.MarkDontDestroyOnLoad(target);

        /// <summary>
        /// Only this three-argument overload of Instantiate is declared. Unity also has
        /// Instantiate(original) and overloads taking a position and rotation; this method always
        /// passes hasPose false, so the pose branch in ObjectCloner.Clone is never reached from
        /// here.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)ObjectCloner.Clone(original, parent, worldPositionStays, false, default, default);
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectOfType<T>(false);

        public static T FindObjectOfType<T>(bool includeInactive) where T : Object
        {
            List<T> found = Engine.FindObjects<T>(includeInactive, true);
            return found.Count > 0 ? found[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);

        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
        {
            return Engine.FindObjects<T>(includeInactive, false).ToArray();
        }
    }

    // Deep copy of GameObject hierarchies with Unity's serialized-field rules.
    internal static class ObjectCloner
    {
        private static readonly Dictionary<Type, FieldInfo[]> _fieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static Object Clone(Object original, Transform parent, bool worldStays, bool hasPose, Vector3 position, Quaternion rotation)
        {
            if (original is null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject sourceGo = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceGo is null)
            {
                return original.CloneAsset();
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<(Component src, Component dst)> pairs = new List<(Component, Component)>();
            GameObject root = CloneNode(sourceGo, map, pairs);
            root.name = sourceGo.name + "(Clone)";
            foreach ((Component src, Component dst) in pairs)
            {
                CopyComponent(src, dst, map);
            }
            Transform rt = root.transform;
            Transform st = sourceGo.transform;
            if (parent is not null)
            {
                rt.AttachRaw(parent);
                if (hasPose)
                {
                    rt.position = position;
                    rt.rotation = rotation;
                }
                else if (worldStays)
                {
                    rt.position = st.position;
                    rt.rotation = st.rotation;
                    rt.localScale = Transform.DivideScale(st.lossyScale, parent.lossyScale);
                }
            }
            else
            {
                Engine.AddRoot(root, Engine.ActiveSceneData);
                if (hasPose)
                {
                    rt.localPosition = position;
                    rt.localRotation = rotation;
                }
                else if (st.parent is not null)
                {
                    rt.localPosition = st.position;
                    rt.localRotation = st.rotation;
                }
            }
            Engine.RefreshHierarchy(root);
            return original is GameObject ? root : map[original];
        }

        private static GameObject CloneNode(GameObject src, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            GameObject go = GameObject.CreateDetached(src.name, false);
            go._activeSelf = src._activeSelf;
            go.layer = src.layer;
            go.tag = src.tag;
            Transform t = go.transform;
            Transform st = src.transform;
            t.localPosition = st.localPosition;
            t.localRotation = st.localRotation;
            t.localScale = st.localScale;
            map[src] = go;
            map[st] = t;
            foreach (Component c in src._components.ToArray())
            {
                if (c is Transform)
                {
                    continue;
                }
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.AttachComponentRaw(copy);
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (Transform child in st._children.ToArray())
            {
                GameObject childCopy = CloneNode(child.gameObject, map, pairs);
                childCopy.transform.AttachRaw(t);
            }
            return go;
        }

        private static void CopyComponent(Component src, Component dst, Dictionary<Object, Object> map)
        {
            if (src is Behaviour sb)
            {
                ((Behaviour)dst)._enabled = sb._enabled;
            }
            foreach (FieldInfo f in GetSerializedFields(src.GetType()))
            {
                f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
            }
            dst.OnClonedInternal();
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            // A null field stays null in the copy. Unity's serializer instead gives the clone an
            // empty array or list, or a new instance of a [Serializable] class, for such a field.
            if (value == null)
            {
                return null;
            }
            if (value is Object o)
            {
                return map.TryGetValue(o, out Object mapped) ? mapped : o;
            }
            Type t = value.GetType();
            if (value is string || t.IsPrimitive || t.IsEnum)
            {
                return value;
            }
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
                }
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value)
                {
                    list.Add(CopyValue(item, map, depth + 1));
                }
                return list;
            }
            if (depth < 10 && IsCustomSerializable(t) && t.Namespace != "UnityEngine")
            {
                object copy = t.IsValueType ? Activator.CreateInstance(t) : CreateInstance(t);
                foreach (FieldInfo f in GetSerializedFields(t))
                {
                    f.SetValue(copy, CopyValue(f.GetValue(value), map, depth + 1));
                }
                return copy;
            }
            return value;
        }

        private static object CreateInstance(Type t)
        {
            try
            {
                return Activator.CreateInstance(t, true);
            }
            catch (MissingMethodException)
            {
                return RuntimeHelpers.GetUninitializedObject(t);
            }
        }

        // Serialized fields of a component or [Serializable] type, following Unity's rules.
        internal static FieldInfo[] GetSerializedFields(Type type)
        {
            lock (_fieldCache)
            {
                if (_fieldCache.TryGetValue(type, out FieldInfo[] cached))
                {
                    return cached;
                }
                List<FieldInfo> result = new List<FieldInfo>();
                for (Type cur = type; cur != null && !IsEngineBase(cur); cur = cur.BaseType)
                {
                    bool builtIn = cur.Assembly == typeof(Object).Assembly && cur.Namespace == "UnityEngine";
                    foreach (FieldInfo f in cur.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
                        {
                            continue;
                        }
                        if (builtIn)
                        {
                            result.Add(f);
                            continue;
                        }
                        bool marked = f.IsPublic || f.IsDefined(typeof(SerializeField), true);
                        if (marked && IsSerializableType(f.FieldType))
                        {
                            result.Add(f);
                        }
                    }
                }
                FieldInfo[] array = result.ToArray();
                _fieldCache[type] = array;
                return array;
            }
        }

        private static bool IsEngineBase(Type t)
        {
            return t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
                || t == typeof(MonoBehaviour);
        }

        private static bool IsSerializableType(Type t)
        {
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && IsSerializableElement(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializableElement(t.GetGenericArguments()[0]);
            }
            return IsSerializableElement(t);
        }

        private static bool IsSerializableElement(Type t)
        {
            if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
            {
                return false;
            }
            if ((t.IsPrimitive && t != typeof(IntPtr) && t != typeof(UIntPtr)) || t.IsEnum || t == typeof(string))
            {
                return true;
            }
            return typeof(Object).IsAssignableFrom(t) || IsCustomSerializable(t);
        }

#pragma warning disable SYSLIB0050
        private static bool IsCustomSerializable(Type t)
        {
            return (t.Attributes & TypeAttributes.Serializable) != 0 && !t.IsAbstract && !t.IsGenericTypeDefinition
                && !typeof(Delegate).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System");
        }
#pragma warning restore SYSLIB0050
    }
}
