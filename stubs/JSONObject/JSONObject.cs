// Stand-in for the JSONObject library: a mutable JSON tree (parse, build, query, ToString).
// Parsing is handed to System.Text.Json.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

public class JSONObject
{
    /// <summary>
    /// Lacks the library's BAKED type, so text that is already serialized cannot be stored as a
    /// value.
    /// </summary>
    public enum Type
    {
        NULL,
        STRING,
        NUMBER,
        OBJECT,
        ARRAY,
        BOOL
    }

    public Type type = Type.NULL;
    public List<JSONObject> list;
    public List<string> keys;
    public string str;
    public double n;
    public long i;
    public bool b;

    public JSONObject()
    {
    }

    public JSONObject(Type t)
    {
        SetType(t);
    }

    /// <summary>
    /// Parses the text; an empty or malformed text gives a NULL object, as the library does.
    /// </summary>
    public JSONObject(string text)
    {
        if (string.IsNullOrWhiteSpace(text))
        {
            return;
        }

        try
        {
            using (JsonDocument document = JsonDocument.Parse(text))
            {
                Read(document.RootElement);
            }
        }
        catch (JsonException)
        {
            type = Type.NULL;
        }
    }

    public int Count
    {
        // A NULL, string, number or bool object counts 0 here, where the library gives -1.
        get { return list == null ? 0 : list.Count; }
    }

    public JSONObject this[int index]
    {
        get { return list[index]; }
    }

    public JSONObject this[string key]
    {
        get { return GetField(key); }
    }

    public JSONObject GetField(string key)
    {
        if (type == Type.OBJECT)
        {
            int index = keys.IndexOf(key);
            if (index >= 0)
            {
                return list[index];
            }
        }

        return null;
    }

    public bool HasField(string key)
    {
        return type == Type.OBJECT && keys.Contains(key);
    }

    public void AddField(string key, JSONObject value)
    {
        if (type != Type.OBJECT)
        {
            SetType(Type.OBJECT);
        }

        keys.Add(key);
        list.Add(value ?? new JSONObject());
    }

    public void AddField(string key, string value)
    {
        AddField(key, CreateString(value));
    }

    public void AddField(string key, bool value)
    {
        AddField(key, new JSONObject { type = Type.BOOL, b = value });
    }

    public void AddField(string key, int value)
    {
        AddField(key, CreateNumber(value));
    }

    public void AddField(string key, long value)
    {
        AddField(key, CreateNumber(value));
    }

    public void AddField(string key, float value)
    {
        AddField(key, CreateNumber(value));
    }

    public void AddField(string key, double value)
    {
        AddField(key, CreateNumber(value));
    }

    public void Add(JSONObject value)
    {
        if (type != Type.ARRAY)
        {
            SetType(Type.ARRAY);
        }

        list.Add(value ?? new JSONObject());
    }

    public void Add(string value)
    {
        Add(CreateString(value));
    }

    public void Add(bool value)
    {
        Add(new JSONObject { type = Type.BOOL, b = value });
    }

    public void Add(int value)
    {
        Add(CreateNumber(value));
    }

    public void Add(long value)
    {
        Add(CreateNumber(value));
    }

    public void Add(float value)
    {
        Add(CreateNumber(value));
    }

    public override string ToString()
    {
        var builder = new StringBuilder();
        Write(builder);
        return builder.ToString();
    }

    public string ToString(bool pretty)
    {
        return pretty ? JsonSerializer.Serialize(JsonDocument.Parse(ToString()).RootElement, new JsonSerializerOptions { WriteIndented = true }) : ToString();
    }

    private static JSONObject CreateString(string value)
    {
        return value == null ? new JSONObject() : new JSONObject { type = Type.STRING, str = value };
    }

    private static JSONObject CreateNumber(double value)
    {
        return new JSONObject { type = Type.NUMBER, n = value, i = (long)value };
    }

    private void SetType(Type t)
    {
        type = t;
        if (t == Type.OBJECT || t == Type.ARRAY)
        {
            list = new List<JSONObject>();
            keys = t == Type.OBJECT ? new List<string>() : null;
        }
    }

    private void Read(JsonElement element)
    {
        switch (element.ValueKind)
        {
            case JsonValueKind.Object:
                SetType(Type.OBJECT);
                foreach (JsonProperty property in element.EnumerateObject())
                {
                    var child = new JSONObject();
                    child.Read(property.Value);
                    keys.Add(property.Name);
                    list.Add(child);
                }
                break;
            case JsonValueKind.Array:
                SetType(Type.ARRAY);
                foreach (JsonElement item in element.EnumerateArray())
                {
                    var child = new JSONObject();
                    child.Read(item);
                    list.Add(child);
                }
                break;
            case JsonValueKind.String:
                type = Type.STRING;
                str = element.GetString();
                break;
            case JsonValueKind.Number:
                type = Type.NUMBER;
                n = element.GetDouble();
                i = element.TryGetInt64(out long whole) ? whole : (long)n;
                break;
            case JsonValueKind.True:
            case JsonValueKind.False:
                type = Type.BOOL;
                b = element.GetBoolean();
                break;
            default:
                type = Type.NULL;
                break;
        }
    }

    private void Write(StringBuilder builder)
    {
        switch (type)
        {
            case Type.OBJECT:
                builder.Append('{');
                for (int index = 0; index < list.Count; index++)
                {
                    if (index > 0)
                    {
                        builder.Append(',');
                    }

                    builder.Append(JsonSerializer.Serialize(keys[index])).Append(':');
                    list[index].Write(builder);
                }
                builder.Append('}');
                break;
            case Type.ARRAY:
                builder.Append('[');
                for (int index = 0; index < list.Count; index++)
                {
                    if (index > 0)
                    {
                        builder.Append(',');
                    }

                    list[index].Write(builder);
                }
                builder.Append(']');
                break;
            case Type.STRING:
                builder.Append(JsonSerializer.Serialize(str));
                break;
            case Type.NUMBER:
                builder.Append(n == i ? i.ToString(CultureInfo.InvariantCulture) : n.ToString("R", CultureInfo.InvariantCulture));
                break;
            case Type.BOOL:
                builder.Append(b ? "true" : "false");
                break;
            default:
                builder.Append("null");
                break;
        }
    }
}
