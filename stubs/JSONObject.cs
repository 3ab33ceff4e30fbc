// Stand-in for JSONObject, the small JSON library (Defective Studios style) the game's scripts use to read
// HTTP replies, server payloads and saved settings. A real parser and printer with the members src/ calls.
// The parser is lenient where the game needs it: it also reads the text MsgPack.Cli's
// MessagePackObject.ToString() gives (non-string keys such as `7 : "x"`, short \u escapes), and an empty or
// broken text gives a NULL object instead of throwing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

public class JSONObject : IEnumerable<JSONObject>
{
    public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

    public Type type = Type.NULL;
    public List<JSONObject> list;
    public List<string> keys;
    public string str;
    public bool b;
    public bool useInt;
    public long i;
    public double d;

    public float n
    {
        get { return useInt ? (float)i : (float)d; }
    }

    public JSONObject() { }

    public JSONObject(Type t)
    {
        type = t;
        if (t == Type.ARRAY)
        {
            list = new List<JSONObject>();
        }
        else if (t == Type.OBJECT)
        {
            list = new List<JSONObject>();
            keys = new List<string>();
        }
    }

    public JSONObject(bool value)
    {
        type = Type.BOOL;
        b = value;
    }

    public JSONObject(float value)
    {
        type = Type.NUMBER;
        // Keep the float's shortest text (0.1f prints as 0.1, not 0.100000001490116).
        d = double.Parse(value.ToString("R", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
        i = (long)value;
    }

    public JSONObject(double value)
    {
        type = Type.NUMBER;
        d = value;
        i = (long)value;
    }

    public JSONObject(int value) : this((long)value) { }

    public JSONObject(long value)
    {
        type = Type.NUMBER;
        i = value;
        d = value;
        useInt = true;
    }

    // Parses text. maxDepth, storeExcessLevels and strict are accepted for the callers' sake (who pass
    // -2, false, false); depth is not limited and broken text gives NULL.
    public JSONObject(string text, int maxDepth = -2, bool storeExcessLevels = false, bool strict = false)
    {
        if (string.IsNullOrWhiteSpace(text))
        {
            return;
        }
        try
        {
            Parser p = new Parser(text);
            CopyFrom(p.ParseValue());
        }
        catch (Exception)
        {
            type = Type.NULL;
            list = null;
            keys = null;
            str = null;
        }
    }

    // ---- factories ----

    public static JSONObject StringObject(string val)
    {
        JSONObject o = new JSONObject();
        o.type = Type.STRING;
        o.str = val ?? "";
        return o;
    }

    // ---- type tests ----

    public int Count { get { return list == null ? 0 : list.Count; } }

    // ---- indexers ----

    public JSONObject this[int index]
    {
        get
        {
            // A null list or a negative index gives null in this stub. The Defective Studios
            // JSONObject indexes its list directly, so there a null list or a negative index
            // throws.
            if (list != null && index >= 0 && index < list.Count)
            {
                return list[index];
            }
            return null;
        }
    }

    public JSONObject this[string key]
    {
        get { return GetField(key); }
    }

    // ---- arrays ----

    public void Add(int val) { Add(new JSONObject(val)); }

    public void Add(JSONObject obj)
    {
        // A null argument is stored as a NULL element in this stub, while the library's Add skips
        // a null argument and adds nothing.
        if (obj == null)
        {
            obj = new JSONObject();
        }
        if (type != Type.ARRAY && type != Type.OBJECT)
        {
            type = Type.ARRAY;
            list = new List<JSONObject>();
        }
        if (list == null)
        {
            list = new List<JSONObject>();
        }
        // An OBJECT stays an object in this stub, and the new element is keyed by its position.
        // The library's Add turns any non-ARRAY, objects included, into an ARRAY before adding.
        if (type == Type.OBJECT)
        {
            if (keys == null)
            {
                keys = new List<string>();
            }
            keys.Add(list.Count.ToString(CultureInfo.InvariantCulture));
        }
        list.Add(obj);
    }

    // ---- objects ----

    public void AddField(string name, bool val) { AddField(name, new JSONObject(val)); }
    public void AddField(string name, float val) { AddField(name, new JSONObject(val)); }
    public void AddField(string name, int val) { AddField(name, new JSONObject(val)); }
    public void AddField(string name, long val) { AddField(name, new JSONObject(val)); }
    public void AddField(string name, string val) { AddField(name, StringObject(val)); }

    public void AddField(string name, JSONObject obj)
    {
        // A null value is stored as a NULL field in this stub, while the library's AddField
        // ignores a null value and adds no key.
        if (obj == null)
        {
            obj = new JSONObject();
        }
        if (type != Type.OBJECT)
        {
            // An array becomes an object keyed by position; anything else starts empty.
            List<JSONObject> old = type == Type.ARRAY ? list : null;
            type = Type.OBJECT;
            list = new List<JSONObject>();
            keys = new List<string>();
            if (old != null)
            {
                for (int k = 0; k < old.Count; k++)
                {
                    keys.Add(k.ToString(CultureInfo.InvariantCulture));
                    list.Add(old[k]);
                }
            }
        }
        if (list == null)
        {
            list = new List<JSONObject>();
        }
        if (keys == null)
        {
            keys = new List<string>();
        }
        keys.Add(name);
        list.Add(obj);
    }

    public void SetField(string name, JSONObject obj)
    {
        if (type == Type.OBJECT && keys != null)
        {
            int at = keys.IndexOf(name);
            if (at >= 0)
            {
                // In this stub an existing key keeps its position and only its value is replaced.
                // The library's SetField removes the old field and appends the new one at the end.
                list[at] = obj ?? new JSONObject();
                return;
            }
        }
        AddField(name, obj);
    }

    public JSONObject GetField(string name)
    {
        if (type == Type.OBJECT && keys != null)
        {
            int at = keys.IndexOf(name);
            if (at >= 0)
            {
                return list[at];
            }
        }
        return null;
    }

    public bool GetField(ref int field, string name)
    {
        JSONObject o = GetField(name);
        if (o != null && o.type == Type.NUMBER)
        {
            field = o.useInt ? (int)o.i : (int)o.d;
            return true;
        }
        return false;
    }

    public bool GetField(ref long field, string name)
    {
        JSONObject o = GetField(name);
        if (o != null && o.type == Type.NUMBER)
        {
            field = o.useInt ? o.i : (long)o.d;
            return true;
        }
        return false;
    }

    public bool GetField(ref bool field, string name)
    {
        JSONObject o = GetField(name);
        if (o != null && o.type == Type.BOOL)
        {
            field = o.b;
            return true;
        }
        return false;
    }

    public IEnumerator<JSONObject> GetEnumerator()
    {
        if (list != null)
        {
            foreach (JSONObject o in list)
            {
                yield return o;
            }
        }
    }

    IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

    public static implicit operator bool(JSONObject o)
    {
        return o != (object)null;
    }

    // ---- printing ----

    public string Print()
    {
        StringBuilder sb = new StringBuilder();
        PrintTo(sb);
        return sb.ToString();
    }

    public override string ToString()
    {
        return Print();
    }

    void PrintTo(StringBuilder sb)
    {
        switch (type)
        {
            case Type.NULL:
                sb.Append("null");
                break;
            case Type.STRING:
                AppendQuoted(sb, str);
                break;
            case Type.BOOL:
                sb.Append(b ? "true" : "false");
                break;
            case Type.NUMBER:
                sb.Append(NumberText());
                break;
            case Type.OBJECT:
                sb.Append('{');
                if (list != null && list.Count > 0)
                {
                    for (int k = 0; k < list.Count; k++)
                    {
                        if (k > 0) sb.Append(',');
                        AppendQuoted(sb, keys != null && k < keys.Count ? keys[k] : k.ToString(CultureInfo.InvariantCulture));
                        sb.Append(':');
                        (list[k] ?? new JSONObject()).PrintTo(sb);
                    }
                }
                sb.Append('}');
                break;
            case Type.ARRAY:
                sb.Append('[');
                if (list != null && list.Count > 0)
                {
                    for (int k = 0; k < list.Count; k++)
                    {
                        if (k > 0) sb.Append(',');
                        (list[k] ?? new JSONObject()).PrintTo(sb);
                    }
                }
                sb.Append(']');
                break;
        }
    }

    string NumberText()
    {
        if (useInt)
        {
            return i.ToString(CultureInfo.InvariantCulture);
        }
        if (double.IsNaN(d) || double.IsInfinity(d))
        {
            return "null";
        }
        if (d == Math.Floor(d) && Math.Abs(d) < 1e15)
        {
            return ((long)d).ToString(CultureInfo.InvariantCulture);
        }
        return d.ToString("R", CultureInfo.InvariantCulture);
    }

    static void AppendQuoted(StringBuilder sb, string s)
    {
        sb.Append('"');
        if (s != null)
        {
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < 0x20)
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
        }
        sb.Append('"');
    }

    void CopyFrom(JSONObject o)
    {
        type = o.type;
        list = o.list;
        keys = o.keys;
        str = o.str;
        b = o.b;
        i = o.i;
        d = o.d;
        useInt = o.useInt;
    }

    // ---- parsing ----

    class Parser
    {
        readonly string s;
        public int pos;

        public Parser(string text)
        {
            s = text;
        }

        public void SkipSpace()
        {
            while (pos < s.Length && char.IsWhiteSpace(s[pos]))
            {
                pos++;
            }
        }

        FormatException Error(string what)
        {
            return new FormatException(what + " at " + pos);
        }

        public JSONObject ParseValue()
        {
            SkipSpace();
            if (pos >= s.Length)
            {
                throw Error("Unexpected end");
            }
            char c = s[pos];
            if (c == '{') return ParseObject();
            if (c == '[') return ParseArray();
            if (c == '"' || c == '\'') return StringObject(ParseString());
            if (c == '-' || c == '+' || c == '.' || char.IsDigit(c)) return ParseNumber();
            if (Word("true")) return new JSONObject(true);
            if (Word("false")) return new JSONObject(false);
            if (Word("null") || Word("nil")) return new JSONObject();
            if (Word("NaN")) return new JSONObject(double.NaN);
            if (Word("Infinity")) return new JSONObject(double.PositiveInfinity);
            throw Error("Unexpected '" + c + "'");
        }

        bool Word(string w)
        {
            if (string.CompareOrdinal(s, pos, w, 0, w.Length) == 0)
            {
                int end = pos + w.Length;
                if (end >= s.Length || !char.IsLetterOrDigit(s[end]))
                {
                    pos = end;
                    return true;
                }
            }
            return false;
        }

        JSONObject ParseObject()
        {
            JSONObject o = new JSONObject(Type.OBJECT);
            pos++;
            SkipSpace();
            if (pos < s.Length && s[pos] == '}')
            {
                pos++;
                return o;
            }
            while (true)
            {
                SkipSpace();
                string key = ParseKey();
                SkipSpace();
                if (pos >= s.Length || s[pos] != ':')
                {
                    throw Error("Expected ':'");
                }
                pos++;
                JSONObject v = ParseValue();
                o.keys.Add(key);
                o.list.Add(v);
                SkipSpace();
                if (pos >= s.Length)
                {
                    throw Error("Unclosed object");
                }
                if (s[pos] == ',')
                {
                    pos++;
                    continue;
                }
                if (s[pos] == '}')
                {
                    pos++;
                    return o;
                }
                throw Error("Expected ',' or '}'");
            }
        }

        // Keys are strings in JSON; MessagePackObject.ToString() also prints numbers, booleans and nil as keys.
        string ParseKey()
        {
            if (pos < s.Length && (s[pos] == '"' || s[pos] == '\''))
            {
                return ParseString();
            }
            int start = pos;
            while (pos < s.Length && s[pos] != ':' && !char.IsWhiteSpace(s[pos]))
            {
                pos++;
            }
            if (pos == start)
            {
                throw Error("Expected a key");
            }
            return s.Substring(start, pos - start);
        }

        JSONObject ParseArray()
        {
            JSONObject o = new JSONObject(Type.ARRAY);
            pos++;
            SkipSpace();
            if (pos < s.Length && s[pos] == ']')
            {
                pos++;
                return o;
            }
            while (true)
            {
                o.list.Add(ParseValue());
                SkipSpace();
                if (pos >= s.Length)
                {
                    throw Error("Unclosed array");
                }
                if (s[pos] == ',')
                {
                    pos++;
                    continue;
                }
                if (s[pos] == ']')
                {
                    pos++;
                    return o;
                }
                throw Error("Expected ',' or ']'");
            }
        }

        string ParseString()
        {
            char quote = s[pos];
            pos++;
            StringBuilder sb = new StringBuilder();
            while (true)
            {
                if (pos >= s.Length)
                {
                    throw Error("Unclosed string");
                }
                char c = s[pos++];
                if (c == quote)
                {
                    return sb.ToString();
                }
                if (c != '\\')
                {
                    sb.Append(c);
                    continue;
                }
                if (pos >= s.Length)
                {
                    throw Error("Unclosed string");
                }
                char e = s[pos++];
                switch (e)
                {
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'u':
                        {
                            // Four hex digits in JSON; MessagePackObject.ToString() may print fewer.
                            int code = 0;
                            int digits = 0;
                            while (digits < 4 && pos < s.Length && IsHex(s[pos]))
                            {
                                code = code * 16 + HexValue(s[pos]);
                                pos++;
                                digits++;
                            }
                            if (digits == 0)
                            {
                                throw Error("Bad \\u escape");
                            }
                            sb.Append((char)code);
                            break;
                        }
                    default: sb.Append(e); break;
                }
            }
        }

        static bool IsHex(char c)
        {
            return c >= '0' && c <= '9' || c >= 'a' && c <= 'f' || c >= 'A' && c <= 'F';
        }

        static int HexValue(char c)
        {
            if (c <= '9') return c - '0';
            if (c <= 'F') return c - 'A' + 10;
            return c - 'a' + 10;
        }

        JSONObject ParseNumber()
        {
            int start = pos;
            bool isInt = true;
            while (pos < s.Length)
            {
                char c = s[pos];
                if (char.IsDigit(c) || c == '-' || c == '+')
                {
                    pos++;
                }
                else if (c == '.' || c == 'e' || c == 'E')
                {
                    isInt = false;
                    pos++;
                }
                else
                {
                    break;
                }
            }
            string text = s.Substring(start, pos - start);
            long l;
            if (isInt && long.TryParse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out l))
            {
                return new JSONObject(l);
            }
            double v;
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out v))
            {
                return new JSONObject(v);
            }
            throw Error("Bad number '" + text + "'");
        }
    }
}
