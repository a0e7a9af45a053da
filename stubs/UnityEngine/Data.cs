// Stand-in for Unity's data services (engine not rebuilt): attributes, serializer rules, JsonUtility, PlayerPrefs, Application, Debug.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    /// <summary>
    /// These constructors drop their arguments, so no header text, height or range is kept; Unity's
    /// attributes keep them as fields for the Inspector.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class SpaceAttribute : Attribute { public SpaceAttribute(float height) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }

    public enum ThreadPriority { BelowNormal = 1, High = 4 }

    public static class Application
    {
        /// <summary>
        /// Nothing here reads this value; in Unity it sets how much frame time background loading
        /// may take.
        /// </summary>
        public static ThreadPriority backgroundLoadingPriority = ThreadPriority.BelowNormal;

        public static string persistentDataPath
        {
            get
            {
                // Unity picks this folder from the platform, company and product name; here it is
                // GAME_DATA_DIR, or else .local/share/car-battle under the user's home folder, and
                // every read creates the folder if it is missing.
                string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "car-battle");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        /// <summary>
        /// Unity ends the player here and ignores the call in the editor; this only sets
        /// QuitRequested, which stops EngineLoop.Run before its next frame, while Frame still runs
        /// if the host calls it.
        /// </summary>
        public static void Quit() { EngineLoop.QuitRequested = true; }
    }

    public static class Debug
    {
        /// <summary>
        /// Each level writes one plain line to standard output, and a null message prints Null as
        /// in Unity; Unity marks warnings and errors by level and adds a stack trace, which
        /// LogWarning and LogError here do not.
        /// </summary>
        public static void Log(object message) { Console.Out.WriteLine(message ?? "Null"); }
        public static void LogWarning(object message) { Log(message); }
        public static void LogError(object message) { Log(message); }
        /// <summary>
        /// Only the exception's type name and message are written; Unity logs the exception with
        /// its stack trace.
        /// </summary>
        public static void LogException(Exception exception) { Log(exception.GetType().FullName + ": " + exception.Message); }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string loadedFrom;

        /// <summary>
        /// Unity keeps PlayerPrefs in a platform store such as the registry or a plist; here they
        /// live in PlayerPrefs.txt in persistentDataPath, one URI-escaped key and value per line,
        /// split by a tab.
        /// </summary>
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        static Dictionary<string, string> Values
        {
            get
            {
                string path = FilePath;
                if (values == null || loadedFrom != path)
                {
                    values = new Dictionary<string, string>();
                    loadedFrom = path;
                    if (File.Exists(path))
                        foreach (string line in File.ReadAllLines(path))
                        {
                            int tab = line.IndexOf('\t');
                            if (tab > 0) values[Uri.UnescapeDataString(line.Substring(0, tab))] = Uri.UnescapeDataString(line.Substring(tab + 1));
                        }
                }
                return values;
            }
        }

        static void Save()
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, string> kv in Values)
                sb.Append(Uri.EscapeDataString(kv.Key)).Append('\t').Append(Uri.EscapeDataString(kv.Value)).Append('\n');
            File.WriteAllText(FilePath, sb.ToString());
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        /// <summary>
        /// Each SetInt rewrites the whole file at once; Unity writes PlayerPrefs to disk only on
        /// PlayerPrefs.Save or when the application quits.
        /// </summary>
        public static void SetInt(string key, int value) { Values[key] = value.ToString(CultureInfo.InvariantCulture); Save(); }

        public static int GetInt(string key)
        {
            string s;
            int v;
            return Values.TryGetValue(key, out s) && int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : 0;
        }
    }

    /// <summary>Unity's serializer rules: which fields are serialized, and copies of them for Instantiate and AddComponent.</summary>
    internal static class Serial
    {
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static FieldInfo[] Fields(Type type)
        {
            FieldInfo[] r;
            if (fieldCache.TryGetValue(type, out r)) return r;
            List<Type> chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
                chain.Insert(0, t);
            List<FieldInfo> l = new List<FieldInfo>();
            foreach (Type t in chain)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serializable(f.FieldType, 0))
                        l.Add(f);
            return fieldCache[type] = l.ToArray();
        }

        static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        static bool Plain(Type t) { return t.IsPrimitive || t.IsEnum || t == typeof(string); }

        static bool UnityValue(Type t) { return t.IsValueType && t.Namespace == "UnityEngine"; }

        internal static bool CustomClass(Type t)
        {
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsInterface && !t.IsPrimitive && !t.IsEnum && !t.IsArray
                && !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t)
                && (t.Namespace == null || !t.Namespace.StartsWith("System"));
        }

        static bool Serializable(Type t, int level)
        {
            if (Plain(t) || UnityValue(t) || typeof(Object).IsAssignableFrom(t)) return true;
            if (level == 0 && t.IsArray && t.GetArrayRank() == 1) return Serializable(t.GetElementType(), 1);
            if (level == 0 && IsList(t)) return Serializable(t.GetGenericArguments()[0], 1);
            return CustomClass(t);
        }

        internal static object NewInstance(Type t)
        {
            if (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
                return t.IsValueType ? Activator.CreateInstance(t) : RuntimeHelpers.GetUninitializedObject(t);
            return Activator.CreateInstance(t, true);
        }

        /// <summary>A new empty value for a null serialized List, array or [Serializable] class.</summary>
        static object NewEmpty(Type t, int depth)
        {
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (IsList(t)) return Activator.CreateInstance(t);
            if (CustomClass(t) && !t.IsValueType && depth < 10)
            {
                object o = NewInstance(t);
                FillEmpty(o, depth + 1);
                return o;
            }
            return null;
        }

        internal static void FillEmpty(object obj) { FillEmpty(obj, 0); }

        static void FillEmpty(object obj, int depth)
        {
            foreach (FieldInfo f in Fields(obj.GetType()))
                if (f.GetValue(obj) == null && f.FieldType != typeof(string) && !typeof(Object).IsAssignableFrom(f.FieldType))
                    f.SetValue(obj, NewEmpty(f.FieldType, depth));
        }

        internal static void CopyInto(object src, object dst, Dictionary<Object, Object> map) { CopyInto(src, dst, map, 0); }

        static void CopyInto(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in Fields(src.GetType()))
                f.SetValue(dst, Copy(f.GetValue(src), f.FieldType, map, depth));
        }

        static object Copy(object v, Type t, Dictionary<Object, Object> map, int depth)
        {
            if (typeof(Object).IsAssignableFrom(t))
            {
                Object o = v as Object, m;
                return !ReferenceEquals(o, null) && map.TryGetValue(o, out m) ? m : v;
            }
            if (t == typeof(string)) return v ?? "";
            if (v == null) return NewEmpty(t, depth);
            if (Plain(t) || UnityValue(t)) return v;
            if (t.IsArray)
            {
                Array a = (Array)v;
                Array c = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) c.SetValue(Copy(a.GetValue(i), t.GetElementType(), map, depth), i);
                return c;
            }
            if (IsList(t))
            {
                IList a = (IList)v;
                IList c = (IList)Activator.CreateInstance(t);
                Type e = t.GetGenericArguments()[0];
                foreach (object x in a) c.Add(Copy(x, e, map, depth));
                return c;
            }
            if (depth >= 10) return null;
            object copy = NewInstance(v.GetType());
            CopyInto(v, copy, map, depth + 1);
            return copy;
        }
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj)
        {
            if (obj == null) return "";
            StringBuilder sb = new StringBuilder();
            WriteObject(sb, obj);
            return sb.ToString();
        }

        public static T FromJson<T>(string json)
        {
            Type type = typeof(T);
            if (string.IsNullOrEmpty(json)) return default(T);
            // Types derived from UnityEngine.Object pass this check and are built by
            // Serial.NewInstance; Unity's FromJson throws for them.
            if (type.IsPrimitive || type.IsArray || type == typeof(string) || IsList(type))
                throw new ArgumentException("JSON must represent an object type.");
            object target = Serial.NewInstance(type);
            Overwrite(Parse(json), target);
            return (T)target;
        }

        static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        static object Parse(string json)
        {
            int i = 0;
            object v = new Reader(json).Value(ref i);
            if (!(v is Dictionary<string, object>)) throw new ArgumentException("JSON must represent an object type.");
            return v;
        }

        static void Overwrite(object node, object target)
        {
            Dictionary<string, object> d = node as Dictionary<string, object>;
            if (d == null) return;
            foreach (FieldInfo f in Serial.Fields(target.GetType()))
            {
                object v;
                if (d.TryGetValue(f.Name, out v)) f.SetValue(target, Convert(v, f.FieldType, f.GetValue(target)));
            }
        }

        static object Convert(object v, Type t, object current)
        {
            if (typeof(Object).IsAssignableFrom(t)) return current;
            if (t == typeof(string)) return v as string ?? (v == null ? "" : System.Convert.ToString(v, CultureInfo.InvariantCulture));
            if (t == typeof(bool)) return v is bool ? v : (object)(v is double && (double)v != 0);
            if (t.IsEnum) return Enum.ToObject(t, v is double ? (long)(double)v : 0L);
            if (t.IsPrimitive) return v is double ? System.Convert.ChangeType((double)v, t, CultureInfo.InvariantCulture) : Activator.CreateInstance(t);
            if (t.IsArray || IsList(t))
            {
                Type e = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                List<object> items = v as List<object> ?? new List<object>();
                IList list = t.IsArray ? (IList)Array.CreateInstance(e, items.Count) : (IList)Activator.CreateInstance(t);
                for (int i = 0; i < items.Count; i++)
                {
                    object x = Convert(items[i], e, null);
                    if (t.IsArray) list[i] = x; else list.Add(x);
                }
                return list;
            }
            object target = current ?? Serial.NewInstance(t);
            Overwrite(v, target);
            return target;
        }

        static void WriteObject(StringBuilder sb, object obj)
        {
            sb.Append('{');
            bool first = true;
            foreach (FieldInfo f in Serial.Fields(obj.GetType()))
            {
                if (!first) sb.Append(',');
                first = false;
                WriteString(sb, f.Name);
                sb.Append(':');
                WriteValue(sb, f.GetValue(obj), f.FieldType);
            }
            sb.Append('}');
        }

        static void WriteValue(StringBuilder sb, object v, Type t)
        {
            if (typeof(Object).IsAssignableFrom(t))
            {
                Object o = v as Object;
                sb.Append("{\"instanceID\":").Append(o != null ? o.GetInstanceID() : 0).Append('}');
            }
            else if (t == typeof(string)) WriteString(sb, (string)v ?? "");
            else if (t == typeof(bool)) sb.Append((bool)v ? "true" : "false");
            else if (t.IsEnum) sb.Append(System.Convert.ToInt64(v).ToString(CultureInfo.InvariantCulture));
            else if (t == typeof(float)) sb.Append(((float)v).ToString("R", CultureInfo.InvariantCulture));
            else if (t == typeof(double)) sb.Append(((double)v).ToString("R", CultureInfo.InvariantCulture));
            else if (t.IsPrimitive) sb.Append(System.Convert.ToString(v, CultureInfo.InvariantCulture));
            else if (t.IsArray || IsList(t))
            {
                Type e = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                sb.Append('[');
                bool first = true;
                if (v != null)
                    foreach (object x in (IEnumerable)v)
                    {
                        if (!first) sb.Append(',');
                        first = false;
                        WriteValue(sb, x, e);
                    }
                sb.Append(']');
            }
            else WriteObject(sb, v ?? Serial.NewInstance(t));
        }

        static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                if (c == '"' || c == '\\') sb.Append('\\').Append(c);
                else if (c == '\n') sb.Append("\\n");
                else if (c == '\r') sb.Append("\\r");
                else if (c == '\t') sb.Append("\\t");
                else if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                else sb.Append(c);
            }
            sb.Append('"');
        }

        /// <summary>Reads JSON into dictionaries, lists, strings, doubles, bools and nulls.</summary>
        class Reader
        {
            readonly string s;
            public Reader(string s) { this.s = s; }

            void Skip(ref int i) { while (i < s.Length && char.IsWhiteSpace(s[i])) i++; }

            public object Value(ref int i)
            {
                Skip(ref i);
                if (i >= s.Length) throw new ArgumentException("JSON parse error: unexpected end");
                char c = s[i];
                if (c == '{')
                {
                    Dictionary<string, object> d = new Dictionary<string, object>();
                    i++;
                    Skip(ref i);
                    if (s[i] == '}') { i++; return d; }
                    while (true)
                    {
                        Skip(ref i);
                        string key = Str(ref i);
                        Skip(ref i);
                        Expect(ref i, ':');
                        d[key] = Value(ref i);
                        Skip(ref i);
                        if (s[i] == ',') { i++; continue; }
                        Expect(ref i, '}');
                        return d;
                    }
                }
                if (c == '[')
                {
                    List<object> l = new List<object>();
                    i++;
                    Skip(ref i);
                    if (s[i] == ']') { i++; return l; }
                    while (true)
                    {
                        l.Add(Value(ref i));
                        Skip(ref i);
                        if (s[i] == ',') { i++; continue; }
                        Expect(ref i, ']');
                        return l;
                    }
                }
                if (c == '"') return Str(ref i);
                if (s.Substring(i).StartsWith("true")) { i += 4; return true; }
                if (s.Substring(i).StartsWith("false")) { i += 5; return false; }
                if (s.Substring(i).StartsWith("null")) { i += 4; return null; }
                int start = i;
                while (i < s.Length && "+-0123456789.eE".IndexOf(s[i]) >= 0) i++;
                if (start == i) throw new ArgumentException("JSON parse error at " + i);
                return double.Parse(s.Substring(start, i - start), NumberStyles.Float, CultureInfo.InvariantCulture);
            }

            void Expect(ref int i, char c)
            {
                if (i >= s.Length || s[i] != c) throw new ArgumentException("JSON parse error: expected '" + c + "' at " + i);
                i++;
            }

            string Str(ref int i)
            {
                Expect(ref i, '"');
                StringBuilder sb = new StringBuilder();
                while (s[i] != '"')
                {
                    char c = s[i++];
                    if (c != '\\') { sb.Append(c); continue; }
                    char e = s[i++];
                    if (e == 'n') sb.Append('\n');
                    else if (e == 't') sb.Append('\t');
                    else if (e == 'r') sb.Append('\r');
                    else if (e == 'b') sb.Append('\b');
                    else if (e == 'f') sb.Append('\f');
                    else if (e == 'u') { sb.Append((char)System.Convert.ToInt32(s.Substring(i, 4), 16)); i += 4; }
                    else sb.Append(e);
                }
                i++;
                return sb.ToString();
            }
        }
    }
}
