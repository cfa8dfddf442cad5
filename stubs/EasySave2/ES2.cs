// Stand-in for Easy Save 2 (ES2): tagged values kept as one JSON object per file under Application.persistentDataPath.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization.Metadata;
using UnityEngine;

public static class ES2
{
    // Key under which a path without a tag keeps its single value.
    const string UntaggedKey = "value";

    static readonly JsonSerializerOptions options = new JsonSerializerOptions
    {
        IncludeFields = true,
        TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { FieldsOnly } }
    };

    // Like Unity and ES2: instance fields only (no properties), no [NonSerialized] ones, no engine Object references.
    static void FieldsOnly(JsonTypeInfo info)
    {
        if (info.Kind != JsonTypeInfoKind.Object)
        {
            return;
        }
        for (int i = info.Properties.Count - 1; i >= 0; i--)
        {
            FieldInfo field = info.Properties[i].AttributeProvider as FieldInfo;
            if (field == null || field.IsDefined(typeof(NonSerializedAttribute), false) || RefersToObject(field.FieldType))
            {
                info.Properties.RemoveAt(i);
            }
        }
    }

    static bool RefersToObject(Type t)
    {
        if (typeof(UnityEngine.Object).IsAssignableFrom(t))
        {
            return true;
        }
        if (t.IsArray)
        {
            return RefersToObject(t.GetElementType());
        }
        return t.IsGenericType && typeof(IEnumerable).IsAssignableFrom(t) && Array.Exists(t.GetGenericArguments(), RefersToObject);
    }

    static bool Parse(string path, out string file, out string tag)
    {
        int q = path.IndexOfAny(new[] { '?', '&' });
        file = q < 0 ? path : path.Substring(0, q);
        file = Path.Combine(Application.persistentDataPath, file);
        tag = UntaggedKey;
        if (q >= 0)
        {
            // Only the tag parameter is read. Other path parameters that ES2 honours, such as
            // encrypt or password, are ignored here, so nothing is encrypted.
            foreach (string pair in path.Substring(q + 1).Split('&'))
            {
                if (pair.StartsWith("tag="))
                {
                    tag = pair.Substring(4);
                    return true;
                }
            }
        }
        return false;
    }

    static JsonObject Read(string file)
    {
        if (!File.Exists(file))
        {
            return null;
        }
        try
        {
            return JsonNode.Parse(File.ReadAllText(file)) as JsonObject;
        }
        catch (JsonException)
        {
            return null;
        }
    }

    static void Write(string file, JsonObject data)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        File.WriteAllText(file, data.ToJsonString());
    }

    public static bool Exists(string path)
    {
        if (!Parse(path, out string file, out string tag))
        {
            return File.Exists(file);
        }
        JsonObject data = Read(file);
        return data != null && data.ContainsKey(tag);
    }

    public static void Save<T>(T value, string path)
    {
        JsonObject data = (Parse(path, out string file, out string tag) ? Read(file) : null) ?? new JsonObject();
        data[tag] = JsonSerializer.SerializeToNode(value, options);
        Write(file, data);
    }

    public static void Save<TKey, TValue>(Dictionary<TKey, TValue> value, string path)
    {
        Save<Dictionary<TKey, TValue>>(value, path);
    }

    public static T Load<T>(string path)
    {
        Parse(path, out string file, out string tag);
        if (!File.Exists(file))
        {
            throw new FileNotFoundException("ES2: no file at " + path, file);
        }
        JsonObject data = Read(file);
        if (data == null || !data.ContainsKey(tag))
        {
            throw new KeyNotFoundException("ES2: tag '" + tag + "' not found in " + path);
        }
        return data[tag].Deserialize<T>(options);
    }

    public static List<T> LoadList<T>(string path)
    {
        return Load<List<T>>(path);
    }

    public static T[] LoadArray<T>(string path)
    {
        return Load<T[]>(path);
    }

    public static Dictionary<TKey, TValue> LoadDictionary<TKey, TValue>(string path)
    {
        return Load<Dictionary<TKey, TValue>>(path);
    }

    public static void Delete(string path)
    {
        if (!Parse(path, out string file, out string tag))
        {
            File.Delete(file);
            return;
        }
        JsonObject data = Read(file);
        if (data != null && data.Remove(tag))
        {
            Write(file, data);
        }
    }

    public static byte[] LoadRaw(string path)
    {
        // The bytes returned are this stub's JSON text, not ES2's own binary format. Any tag in
        // the path is ignored, so the whole file comes back.
        Parse(path, out string file, out string tag);
        return File.ReadAllBytes(file);
    }

    public static string LoadRawString(string path)
    {
        return Encoding.UTF8.GetString(LoadRaw(path));
    }

    public static void SaveRaw(byte[] bytes, string path)
    {
        Parse(path, out string file, out string tag);
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        File.WriteAllBytes(file, bytes);
    }
}
