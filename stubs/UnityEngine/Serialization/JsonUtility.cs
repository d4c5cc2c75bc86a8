// Stand-in for Unity's UnityEngine.JsonUtility (the engine is not available here).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        const int MaxDepth = 10;
        static readonly ConcurrentDictionary<Type, FieldInfo[]> _fields = new ConcurrentDictionary<Type, FieldInfo[]>();

        sealed class JsonNumber
        {
            public string Text;
        }

        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return "";
            }
            if (obj is Object && !(obj is MonoBehaviour || obj is ScriptableObject))
            {
                throw new ArgumentException("JsonUtility.ToJson does not support engine types.");
            }
            StringBuilder sb = new StringBuilder();
            WriteObject(sb, obj, prettyPrint ? 0 : -1, 0);
            return sb.ToString();
        }

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return default(T);
            }
            Type type = typeof(T);
            if (type.IsAbstract || typeof(Object).IsAssignableFrom(type))
            {
                throw new ArgumentException("FromJson cannot create a " + type.Name + ".");
            }
            return (T)ReadInto(SerializedFields.Create(type), ParseRoot(json), 0);
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json))
            {
                return;
            }
            if (objectToOverwrite == null)
            {
                throw new ArgumentNullException("objectToOverwrite");
            }
            if (objectToOverwrite is Object && !(objectToOverwrite is MonoBehaviour || objectToOverwrite is ScriptableObject))
            {
                throw new ArgumentException("FromJsonOverwrite takes only a MonoBehaviour or ScriptableObject among engine objects.");
            }
            ReadInto(objectToOverwrite, ParseRoot(json), 0);
        }

        // Which fields Unity serializes: public or [SerializeField], not static/readonly/[NonSerialized], of a supported type.
        static FieldInfo[] Fields(Type type)
        {
            return _fields.GetOrAdd(type, t =>
            {
                List<Type> chain = new List<Type>();
                for (Type c = t; c != null && c != typeof(object) && c != typeof(ValueType) && !(IsEngineType(c) && typeof(Object).IsAssignableFrom(c)); c = c.BaseType)
                {
                    chain.Insert(0, c);
                }
                List<FieldInfo> result = new List<FieldInfo>();
                foreach (Type c in chain)
                {
                    foreach (FieldInfo f in c.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)))
                        {
                            continue;
                        }
                        if (IsSupported(f.FieldType, true))
                        {
                            result.Add(f);
                        }
                    }
                }
                return result.ToArray();
            });
        }

        static bool IsEngineType(Type t)
        {
            return t.Assembly == typeof(JsonUtility).Assembly && t.Namespace != null && (t.Namespace == "UnityEngine" || t.Namespace.StartsWith("UnityEngine.", StringComparison.Ordinal));
        }

        static bool IsSupported(Type t, bool allowCollection)
        {
            if (t.IsPrimitive)
            {
                return t != typeof(IntPtr) && t != typeof(UIntPtr);
            }
            if (t == typeof(string) || t.IsEnum || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            Type element = ElementType(t);
            if (element != null)
            {
                return allowCollection && IsSupported(element, false);
            }
            if (t.IsAbstract || t.IsInterface || t.IsPointer || t.IsByRef || typeof(Delegate).IsAssignableFrom(t) || t.Assembly == typeof(object).Assembly)
            {
                return false;
            }
            return (t.IsValueType && IsEngineType(t)) || t.IsDefined(typeof(SerializableAttribute), false);
        }

        static Type ElementType(Type t)
        {
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 ? t.GetElementType() : null;
            }
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
        }

        static bool IsComposite(Type t)
        {
            Type element = ElementType(t);
            t = element ?? t;
            return !t.IsPrimitive && !t.IsEnum && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && !(t.IsValueType && IsEngineType(t));
        }

        // indent < 0 means compact output.
        static void WriteObject(StringBuilder sb, object obj, int indent, int depth)
        {
            if (obj is ISerializationCallbackReceiver receiver)
            {
                receiver.OnBeforeSerialize();
            }
            sb.Append('{');
            bool first = true;
            foreach (FieldInfo f in Fields(obj.GetType()))
            {
                if (depth >= MaxDepth && IsComposite(f.FieldType))
                {
                    continue;
                }
                sb.Append(first ? "" : ",");
                first = false;
                NewLine(sb, indent, 1);
                WriteString(sb, f.Name);
                sb.Append(indent < 0 ? ":" : ": ");
                WriteValue(sb, f.GetValue(obj), f.FieldType, indent < 0 ? indent : indent + 1, depth);
            }
            if (!first)
            {
                NewLine(sb, indent, 0);
            }
            sb.Append('}');
        }

        static void WriteValue(StringBuilder sb, object value, Type t, int indent, int depth)
        {
            if (t == typeof(string))
            {
                WriteString(sb, (string)value ?? "");
            }
            else if (t == typeof(bool))
            {
                sb.Append((bool)value ? "true" : "false");
            }
            else if (t == typeof(float) || t == typeof(double))
            {
                double d = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                string text = t == typeof(float) ? ((float)value).ToString("R", CultureInfo.InvariantCulture) : d.ToString("R", CultureInfo.InvariantCulture);
                bool integral = !double.IsNaN(d) && !double.IsInfinity(d) && text.IndexOfAny(new[] { '.', 'E' }) < 0;
                sb.Append(text).Append(integral ? ".0" : "");
            }
            else if (t == typeof(char))
            {
                sb.Append((int)(char)value);
            }
            else if (t.IsEnum)
            {
                sb.Append(Convert.ToString(Convert.ChangeType(value, Enum.GetUnderlyingType(t)), CultureInfo.InvariantCulture));
            }
            else if (t.IsPrimitive)
            {
                sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
            }
            else if (typeof(Object).IsAssignableFrom(t))
            {
                Object o = value as Object;
                sb.Append('{');
                NewLine(sb, indent, 1);
                sb.Append(indent < 0 ? "\"instanceID\":" : "\"instanceID\": ").Append(ReferenceEquals(o, null) ? 0 : o.GetInstanceID());
                NewLine(sb, indent, 0);
                sb.Append('}');
            }
            else if (ElementType(t) != null)
            {
                Type element = ElementType(t);
                IList list = (IList)value;
                sb.Append('[');
                for (int i = 0; list != null && i < list.Count; i++)
                {
                    sb.Append(i == 0 ? "" : ",");
                    NewLine(sb, indent, 1);
                    WriteValue(sb, list[i], element, indent < 0 ? indent : indent + 1, depth);
                }
                if (list != null && list.Count > 0)
                {
                    NewLine(sb, indent, 0);
                }
                sb.Append(']');
            }
            else
            {
                WriteObject(sb, value ?? SerializedFields.Create(t), indent, depth + 1);
            }
        }

        static void NewLine(StringBuilder sb, int indent, int extra)
        {
            if (indent >= 0)
            {
                sb.Append('\n').Append(' ', 4 * (indent + extra));
            }
        }

        static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < ' ')
                        {
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        }
                        else
                        {
                            sb.Append(c);
                        }
                        break;
                }
            }
            sb.Append('"');
        }

        // Fills the serialized fields present in the JSON; the others keep their value.
        static object ReadInto(object target, Dictionary<string, object> json, int depth)
        {
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                object node;
                if (!json.TryGetValue(f.Name, out node))
                {
                    FormerlySerializedAsAttribute former = null;
                    foreach (FormerlySerializedAsAttribute a in f.GetCustomAttributes<FormerlySerializedAsAttribute>())
                    {
                        former = json.ContainsKey(a.oldName) ? a : former;
                    }
                    if (former == null)
                    {
                        continue;
                    }
                    node = json[former.oldName];
                }
                object value;
                if (TryRead(node, f.FieldType, f.GetValue(target), depth, out value))
                {
                    f.SetValue(target, value);
                }
            }
            if (target is ISerializationCallbackReceiver receiver)
            {
                receiver.OnAfterDeserialize();
            }
            return target;
        }

        static bool TryRead(object node, Type t, object existing, int depth, out object value)
        {
            value = null;
            JsonNumber number = node as JsonNumber;
            if (t == typeof(string))
            {
                value = node as string;
                return node is string;
            }
            if (t == typeof(bool))
            {
                value = node;
                return node is bool;
            }
            if (t.IsPrimitive || t.IsEnum)
            {
                if (number == null)
                {
                    return false;
                }
                value = ParseNumber(number.Text, t);
                return true;
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                Dictionary<string, object> reference = node as Dictionary<string, object>;
                object id;
                if (reference != null && reference.TryGetValue("instanceID", out id) && id is JsonNumber)
                {
                    int instanceId = (int)ParseNumber(((JsonNumber)id).Text, typeof(int));
                    Object found = instanceId == 0 ? null : Resources.AllObjects().FirstOrDefault(o => o.GetInstanceID() == instanceId);
                    value = t.IsInstanceOfType(found) ? found : null;
                }
                return node == null || reference != null;
            }
            Type element = ElementType(t);
            if (element != null)
            {
                List<object> items = node as List<object>;
                if (items == null)
                {
                    return false;
                }
                IList list = t.IsArray ? Array.CreateInstance(element, items.Count) : (IList)Activator.CreateInstance(t);
                for (int i = 0; i < items.Count; i++)
                {
                    object item;
                    if (!TryRead(items[i], element, null, depth, out item))
                    {
                        item = element.IsValueType ? Activator.CreateInstance(element) : element == typeof(string) ? "" : null;
                    }
                    if (t.IsArray)
                    {
                        list[i] = item;
                    }
                    else
                    {
                        list.Add(item);
                    }
                }
                value = list;
                return true;
            }
            Dictionary<string, object> fields = node as Dictionary<string, object>;
            if (fields == null || depth >= MaxDepth)
            {
                if (node == null && existing == null && depth < MaxDepth)
                {
                    value = SerializedFields.Create(t);
                    return true;
                }
                return false;
            }
            value = ReadInto(existing ?? SerializedFields.Create(t), fields, depth + 1);
            return true;
        }

        static object ParseNumber(string text, Type t)
        {
            Type target = t.IsEnum ? Enum.GetUnderlyingType(t) : t;
            object result;
            if (target == typeof(float) || target == typeof(double))
            {
                double d = double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
                result = target == typeof(float) ? (object)(float)d : d;
            }
            else if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out long l))
            {
                result = target == typeof(char) ? (object)(char)l : target == typeof(ulong) ? (object)unchecked((ulong)l) : Convert.ChangeType(l, target, CultureInfo.InvariantCulture);
            }
            else if (ulong.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out ulong u))
            {
                result = Convert.ChangeType(u, target, CultureInfo.InvariantCulture);
            }
            else
            {
                double d = double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
                result = target == typeof(char) ? (object)(char)(long)d : Convert.ChangeType(Math.Truncate(d), target, CultureInfo.InvariantCulture);
            }
            return t.IsEnum ? Enum.ToObject(t, result) : result;
        }

        static Dictionary<string, object> ParseRoot(string json)
        {
            int pos = 0;
            object root = Parse(json, ref pos);
            SkipSpace(json, ref pos);
            if (pos < json.Length)
            {
                throw new ArgumentException("JSON: text after the end of the value.");
            }
            Dictionary<string, object> result = root as Dictionary<string, object>;
            if (result == null)
            {
                throw new ArgumentException("JSON: the value is not an object.");
            }
            return result;
        }

        static object Parse(string s, ref int pos)
        {
            SkipSpace(s, ref pos);
            if (pos >= s.Length)
            {
                throw new ArgumentException("JSON: " + (s.Trim().Length == 0 ? "the text is empty." : "the text ends where a value should be."));
            }
            char c = s[pos];
            if (c == '{')
            {
                Dictionary<string, object> obj = new Dictionary<string, object>();
                pos++;
                SkipSpace(s, ref pos);
                if (pos < s.Length && s[pos] == '}')
                {
                    pos++;
                    return obj;
                }
                while (true)
                {
                    SkipSpace(s, ref pos);
                    if (pos >= s.Length || s[pos] != '"')
                    {
                        throw new ArgumentException("JSON: expected a member name in quotes.");
                    }
                    string key = ParseString(s, ref pos);
                    SkipSpace(s, ref pos);
                    Expect(s, ref pos, ':', "expected ':' after a member name.");
                    obj[key] = Parse(s, ref pos);
                    SkipSpace(s, ref pos);
                    if (pos < s.Length && s[pos] == ',')
                    {
                        pos++;
                        continue;
                    }
                    Expect(s, ref pos, '}', "expected ',' or '}' after a member.");
                    return obj;
                }
            }
            if (c == '[')
            {
                List<object> list = new List<object>();
                pos++;
                SkipSpace(s, ref pos);
                if (pos < s.Length && s[pos] == ']')
                {
                    pos++;
                    return list;
                }
                while (true)
                {
                    list.Add(Parse(s, ref pos));
                    SkipSpace(s, ref pos);
                    if (pos < s.Length && s[pos] == ',')
                    {
                        pos++;
                        continue;
                    }
                    Expect(s, ref pos, ']', "expected ',' or ']' after an element.");
                    return list;
                }
            }
            if (c == '"')
            {
                return ParseString(s, ref pos);
            }
            int start = pos;
            while (pos < s.Length && (char.IsLetterOrDigit(s[pos]) || s[pos] == '-' || s[pos] == '+' || s[pos] == '.'))
            {
                pos++;
            }
            string token = s.Substring(start, pos - start);
            switch (token)
            {
                case "true": return true;
                case "false": return false;
                case "null": return null;
            }
            if (!double.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out _))
            {
                throw new ArgumentException("JSON: not a value.");
            }
            return new JsonNumber { Text = token };
        }

        static string ParseString(string s, ref int pos)
        {
            StringBuilder sb = new StringBuilder();
            pos++;
            while (true)
            {
                if (pos >= s.Length)
                {
                    throw new ArgumentException("JSON: a string has no closing quote.");
                }
                char c = s[pos++];
                if (c == '"')
                {
                    return sb.ToString();
                }
                if (c != '\\')
                {
                    sb.Append(c);
                    continue;
                }
                char e = pos < s.Length ? s[pos++] : '\0';
                switch (e)
                {
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'u':
                        if (pos + 4 > s.Length || !int.TryParse(s.Substring(pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int code))
                        {
                            throw new ArgumentException("JSON: \\u needs four hex digits.");
                        }
                        sb.Append((char)code);
                        pos += 4;
                        break;
                    case '"':
                    case '\\':
                    case '/':
                        sb.Append(e);
                        break;
                    default:
                        throw new ArgumentException("JSON: unknown escape in a string.");
                }
            }
        }

        static void SkipSpace(string s, ref int pos)
        {
            while (pos < s.Length && char.IsWhiteSpace(s[pos]))
            {
                pos++;
            }
        }

        static void Expect(string s, ref int pos, char c, string error)
        {
            if (pos >= s.Length || s[pos] != c)
            {
                throw new ArgumentException("JSON: " + error);
            }
            pos++;
        }
    }
}
