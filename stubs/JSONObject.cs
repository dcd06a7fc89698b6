// Stand-in for the JSONObject library: a small replacement that parses with System.Text.Json and
// gives the members the game reads: GetField, str, n, f, b and list. Text that is not JSON gives an
// object of type NULL.
using System.Collections.Generic;
using System.Text.Json;

public class JSONObject
{
    public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

    public Type type;
    public List<JSONObject> list;
    public List<string> keys;
    public string str;
    public float n;
    public bool b;

    public float f { get { return n; } }

    public JSONObject(string json)
    {
        try
        {
            using (var document = JsonDocument.Parse(json)) Fill(document.RootElement);
        }
        catch (JsonException)
        {
            type = Type.NULL;
        }
    }

    private JSONObject(JsonElement element) { Fill(element); }

    private void Fill(JsonElement element)
    {
        switch (element.ValueKind)
        {
            case JsonValueKind.Object:
                type = Type.OBJECT;
                list = new List<JSONObject>();
                keys = new List<string>();
                foreach (var property in element.EnumerateObject())
                {
                    keys.Add(property.Name);
                    list.Add(new JSONObject(property.Value));
                }
                break;
            case JsonValueKind.Array:
                type = Type.ARRAY;
                list = new List<JSONObject>();
                foreach (var item in element.EnumerateArray()) list.Add(new JSONObject(item));
                break;
            case JsonValueKind.String:
                type = Type.STRING;
                str = element.GetString();
                break;
            case JsonValueKind.Number:
                type = Type.NUMBER;
                n = element.GetSingle();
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

    /// <summary>The value under this name, or null where there is none.</summary>
    public JSONObject GetField(string name)
    {
        if (keys == null) return null;
        int index = keys.IndexOf(name);
        return index < 0 ? null : list[index];
    }
}
