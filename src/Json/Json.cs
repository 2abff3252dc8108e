/*
 * Renders an in-memory tree of JSON values as text. Each value type overrides toString to produce
 * its own fragment. The two containers, JsonObject and JsonArray, call toString on their children,
 * so one call on the root serializes the whole document. Strings do the escaping, booleans come
 * from a factory that picks JsonTrue or JsonFalse, and JsonNull prints null.
 */
using System.Collections.Generic;

namespace odct.Json {
  public abstract class JsonValue {
    /// <summary>
    /// This is a separate method from object.ToString, so ToString() or string formatting of a
    /// JsonValue does not produce JSON; callers must use toString.
    /// </summary>
    public virtual string toString() {
      return "not implemented";
    }
  }

  public class JsonNull : JsonValue {
    public override string toString() {
      return "null";
    }
  }

  public class JsonObject : JsonValue {
    /// <summary>
    /// A list rather than a dictionary, so pairs keep insertion order and a repeated key is written
    /// twice.
    /// </summary>
    private List<KeyValuePair<JsonString, JsonValue>> jsonObjectList;

    public JsonObject() {
      jsonObjectList = new List<KeyValuePair<JsonString, JsonValue>>();
    }

    /// <summary>
    /// The plain-string overloads wrap the key in a JsonString, so keys get the same quoting and
    /// escaping as string values.
    /// </summary>
    public void Add(string s, JsonValue j) {
      jsonObjectList.Add(new KeyValuePair<JsonString, JsonValue>(new JsonString(s), j));
    }

    public void Add(JsonString js, JsonValue jv) {
      jsonObjectList.Add(new KeyValuePair<JsonString, JsonValue>(js, jv));
    }

    public void Add(KeyValuePair<string, JsonValue> kvp) {
      jsonObjectList.Add(new KeyValuePair<JsonString, JsonValue>(new JsonString(kvp.Key), kvp.Value));
    }

    public void Add(KeyValuePair<JsonString, JsonValue> kvp) {
      jsonObjectList.Add(kvp);
    }

    public override string toString() {
      List<string> listOfKeyValuePairs = new List<string>();
      foreach (KeyValuePair<JsonString, JsonValue> kvp in jsonObjectList) {
        JsonString key = kvp.Key;
        string value = kvp.Value.toString();

        // Each pair becomes key:value with no space, so a key "a" holding JsonNull gives "a":null.
        // Pairs are joined by a comma and newline, and the braces sit on their own lines, so an
        // empty object prints as a brace, two newlines and a brace.
        string keyValuePair = string.Format("{0}:{1}", key.toString(), value);
        listOfKeyValuePairs.Add(keyValuePair);
      }
      string[] arrayOfKeyValuePairs = listOfKeyValuePairs.ToArray();
      string joinedKeyValuePairs = string.Join(",\n", arrayOfKeyValuePairs);

      return string.Format("{0}{1}{2}", "{\n", joinedKeyValuePairs, "\n}");
    }
  }

  public class JsonArray : JsonValue {
    private List<JsonValue> jl;

    public JsonArray() {
      jl = new List<JsonValue>();
    }

    public void Add(JsonValue jv) {
      jl.Add(jv);
    }

    public override string toString() {
      JsonValue[] jlArray = jl.ToArray();

      string[] jsonValueArray = new string[jlArray.Length];
      for (int i = 0; i < jlArray.Length; i++) {
        jsonValueArray[i] = jlArray[i].toString();
      }

      // Unlike objects, elements are joined by a bare comma, so an array holding JsonTrue and
      // JsonNull prints [true,null] and an empty one prints [].
      string joinedJsonValueArray = string.Join(",", jsonValueArray);

      return string.Format("[{0}]", joinedJsonValueArray);
    }
  }

  public abstract class JsonBool : JsonValue {
    public static JsonBool getJsonBool(bool value) {
      if (value) {
        return new JsonTrue();
      } else {
        return new JsonFalse();
      }
    }
  }

  public class JsonTrue : JsonBool {
    public override string toString() {
      return "true";
    }
  }

  public class JsonFalse : JsonBool {
    public override string toString() {
      return "false";
    }
  }

  public class JsonString : JsonValue {
    private string js;

    public JsonString(string s) {
      js = s;
    }

    /// <summary>
    /// The text is wrapped in quotes, with quotes, backslashes and control characters inside it
    /// escaped; null gives an empty string.
    /// </summary>
    public override string toString() {
      string escaped = System.Text.RegularExpressions.Regex.Replace(js ?? "", "[\"\\\\\\x00-\\x1f]",
        m => m.Value == "\"" || m.Value == "\\" ? "\\" + m.Value : string.Format("\\u{0:x4}", (int)m.Value[0]));
      return string.Format("\"{0}\"", escaped);
    }
  }
}
