// Replacement for Easy Save 2 (save-file library): slot files of tagged values in Application.persistentDataPath.
// Paths are "file" or "file?tag=name". A file is a JSON object written one line per tag: "tag": value, where a value is
// a number, bool, string, enum (as its number), array, 2D array ({"rows","columns","items" row by row}),
// or an object holding a struct's / [Serializable] class's serialized fields (public, or [SerializeField]) by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using UnityEngine;

public static class ES2
{
    private static readonly JsonSerializerOptions Options = new JsonSerializerOptions
    {
        NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals,
        Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
    };

    /// <summary>Whether the file exists, or for "file?tag=name" whether the file holds that tag.</summary>
    public static bool Exists(string path)
    {
        string tag;
        string file = ParsePath(path, out tag);
        return tag == null ? File.Exists(FullPath(file)) : LoadFile(file).ContainsKey(tag);
    }

    /// <summary>Deletes the file, or for "file?tag=name" only that tag.</summary>
    public static void Delete(string path)
    {
        string tag;
        string file = ParsePath(path, out tag);
        if (tag == null)
        {
            if (File.Exists(FullPath(file)))
                File.Delete(FullPath(file));
            return;
        }
        var tags = LoadFile(file);
        if (tags.Remove(tag))
            StoreFile(file, tags);
    }

    /// <summary>"file?tag=name" rewrites that tag and keeps the others; a plain "file" is replaced by this one value.</summary>
    public static void Save<T>(T value, string path)
    {
        SaveNode(Encode(value, typeof(T)), path);
    }

    public static void Save<T>(T[] value, string path)
    {
        SaveNode(Encode(value, typeof(T[])), path);
    }

    private static void SaveNode(JsonNode node, string path)
    {
        string tag;
        string file = ParsePath(path, out tag);
        var tags = tag == null ? new Dictionary<string, JsonNode>() : LoadFile(file);
        tags[tag ?? string.Empty] = node;
        StoreFile(file, tags);
    }

    internal static string ParsePath(string path, out string tag)
    {
        tag = null;
        int query = path.IndexOf('?');
        if (query < 0)
            return path;
        foreach (var part in path.Substring(query + 1).Split('&'))
        {
            if (part.StartsWith("tag=", StringComparison.Ordinal))
                tag = part.Substring(4);
        }
        return path.Substring(0, query);
    }

    private static string FullPath(string file)
    {
        return Path.Combine(Application.persistentDataPath, file);
    }

    /// <summary>The file's tags in file order; empty when the file does not exist.</summary>
    internal static Dictionary<string, JsonNode> LoadFile(string file)
    {
        var tags = new Dictionary<string, JsonNode>();
        string full = FullPath(file);
        if (!File.Exists(full))
            return tags;
        var root = JsonNode.Parse(File.ReadAllText(full)).AsObject();
        foreach (var entry in root)
            tags[entry.Key] = entry.Value == null ? null : entry.Value.DeepClone();
        return tags;
    }

    internal static void StoreFile(string file, Dictionary<string, JsonNode> tags)
    {
        var text = new StringBuilder("{\n");
        int written = 0;
        foreach (var entry in tags)
        {
            text.Append("  ").Append(JsonSerializer.Serialize(entry.Key, Options)).Append(": ");
            text.Append(entry.Value == null ? "null" : entry.Value.ToJsonString(Options));
            text.Append(++written < tags.Count ? ",\n" : "\n");
        }
        text.Append("}\n");
        string full = FullPath(file);
        Directory.CreateDirectory(Path.GetDirectoryName(full));
        File.WriteAllText(full, text.ToString());
    }

    internal static JsonNode Encode(object value, Type type)
    {
        if (value == null)
            return null;
        if (type.IsEnum)
            return JsonValue.Create(Convert.ToInt64(value));
        if (type.IsPrimitive || type == typeof(string))
            return JsonSerializer.SerializeToNode(value, type, Options);
        if (type.IsArray)
        {
            var element = type.GetElementType();
            var items = new JsonArray();
            foreach (var item in (IEnumerable)value)
                items.Add(Encode(item, element));
            if (type.GetArrayRank() == 1)
                return items;
            if (type.GetArrayRank() != 2)
                throw new NotSupportedException("ES2: arrays of rank " + type.GetArrayRank());
            var array = (Array)value;
            return new JsonObject { ["rows"] = array.GetLength(0), ["columns"] = array.GetLength(1), ["items"] = items };
        }
        var fields = new JsonObject();
        foreach (var field in SerializedFields(type))
            fields[field.Name] = Encode(field.GetValue(value), field.FieldType);
        return fields;
    }

    internal static object Decode(JsonNode node, Type type)
    {
        if (node == null)
            return type.IsValueType ? Activator.CreateInstance(type) : null;
        if (type.IsEnum)
            return Enum.ToObject(type, node.GetValue<long>());
        if (type.IsPrimitive || type == typeof(string))
            return node.Deserialize(type, Options);
        if (type.IsArray && type.GetArrayRank() == 2)
        {
            var element = type.GetElementType();
            int rows = (int)node["rows"], columns = (int)node["columns"];
            var items = node["items"].AsArray();
            var array = Array.CreateInstance(element, rows, columns);
            for (int r = 0; r < rows; r++)
                for (int c = 0; c < columns; c++)
                    array.SetValue(Decode(items[r * columns + c], element), r, c);
            return array;
        }
        if (type.IsArray)
        {
            var element = type.GetElementType();
            var items = node.AsArray();
            var array = Array.CreateInstance(element, items.Count);
            for (int i = 0; i < items.Count; i++)
                array.SetValue(Decode(items[i], element), i);
            return array;
        }
        object result = Create(type);
        var fields = node.AsObject();
        foreach (var field in SerializedFields(type))
        {
            JsonNode child;
            if (fields.TryGetPropertyValue(field.Name, out child))
                field.SetValue(result, Decode(child, field.FieldType));
        }
        return result;
    }

    /// <summary>A fresh instance: the parameterless constructor (field initializers run) or, without one, a blank object.</summary>
    private static object Create(Type type)
    {
        if (type.IsValueType)
            return Activator.CreateInstance(type);
        var constructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
        return constructor != null ? constructor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(type);
    }

    /// <summary>The fields Unity would serialize, base class first: public or [SerializeField], not [NonSerialized] or readonly,
    /// of a type Unity serializes by value (asset references and delegates are not save data).</summary>
    private static IEnumerable<FieldInfo> SerializedFields(Type type)
    {
        var chain = new List<Type>();
        for (var t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            chain.Insert(0, t);
        foreach (var t in chain)
        {
            foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute), false) || !IsSerializable(field.FieldType))
                    continue;
                if (field.IsPublic || field.IsDefined(typeof(SerializeField), false))
                    yield return field;
            }
        }
    }

    private static bool IsSerializable(Type type)
    {
        if (type.IsArray)
            return type.GetArrayRank() <= 2 && IsSerializable(type.GetElementType());
        if (type.IsValueType || type == typeof(string))
            return true;
        if (typeof(UnityEngine.Object).IsAssignableFrom(type) || typeof(Delegate).IsAssignableFrom(type) || type.IsGenericType)
            return false;
        return type.IsDefined(typeof(SerializableAttribute), false);
    }
}

/// <summary>Reads the tags of one file, as they were when it was created. A missing file reads as empty.</summary>
public class ES2Reader : IDisposable
{
    private readonly string _file;
    private readonly Dictionary<string, JsonNode> _tags;

    private ES2Reader(string file)
    {
        _file = file;
        _tags = ES2.LoadFile(file);
    }

    public static ES2Reader Create(string path)
    {
        string tag;
        return new ES2Reader(ES2.ParsePath(path, out tag));
    }

    public bool TagExists(string tag)
    {
        return _tags.ContainsKey(tag);
    }

    public T Read<T>(string tag)
    {
        return (T)ES2.Decode(Get(tag), typeof(T));
    }

    public T[] ReadArray<T>(string tag)
    {
        return (T[])ES2.Decode(Get(tag), typeof(T[]));
    }

    public T[,] Read2DArray<T>(string tag)
    {
        return (T[,])ES2.Decode(Get(tag), typeof(T[,]));
    }

    private JsonNode Get(string tag)
    {
        JsonNode node;
        if (!_tags.TryGetValue(tag, out node))
            throw new KeyNotFoundException("ES2: tag '" + tag + "' is not in " + _file);
        return node;
    }

    /// <summary>
    /// Nothing to release, because the constructor has already read the whole file into _tags and
    /// keeps no stream open. Easy Save 2's reader, by contrast, is meant to be disposed so that it
    /// closes its file.
    /// </summary>
    public void Dispose()
    {
    }
}

/// <summary>Buffers tagged values; Save() merges them into the file (tags not written are kept). Nothing reaches disk before Save().</summary>
public class ES2Writer : IDisposable
{
    private readonly string _file;
    private readonly Dictionary<string, JsonNode> _pending = new Dictionary<string, JsonNode>();

    private ES2Writer(string file)
    {
        _file = file;
    }

    public static ES2Writer Create(string path)
    {
        string tag;
        return new ES2Writer(ES2.ParsePath(path, out tag));
    }

    public void Write<T>(T value, string tag)
    {
        _pending[tag] = ES2.Encode(value, typeof(T));
    }

    public void Write<T>(T[] value, string tag)
    {
        _pending[tag] = ES2.Encode(value, typeof(T[]));
    }

    public void Write<T>(T[,] value, string tag)
    {
        _pending[tag] = ES2.Encode(value, typeof(T[,]));
    }

    public void Save()
    {
        var tags = ES2.LoadFile(_file);
        foreach (var entry in _pending)
            tags[entry.Key] = entry.Value;
        ES2.StoreFile(_file, tags);
        _pending.Clear();
    }

    /// <summary>
    /// Nothing to release, because Save() opens and writes the file in one call and keeps no
    /// stream. An ES2Writer that is never saved leaves the file as it was, whether or not it is
    /// disposed.
    /// </summary>
    public void Dispose()
    {
    }
}
