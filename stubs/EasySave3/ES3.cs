// Stand-in for Easy Save 3: a real save file on disk, as JSON, in Application.persistentDataPath.
// Not the asset's code: written from the game's calls and its generated ES3Types.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using ES3Internal;
using UnityEngine;

/// <summary>
/// ES3Settings carries no options here, and ES3Writer.Create ignores the one it is given; in Easy
/// Save these settings choose the file, location, format and encryption.
/// </summary>
public class ES3Settings { }

[AttributeUsage(AttributeTargets.Class)]
public class ES3PropertiesAttribute : Attribute
{
    public readonly string[] members;
    public ES3PropertiesAttribute(params string[] members) { this.members = members; }
}

public static class ES3
{
    public const string defaultFile = "SaveFile.es3";

    public static bool FileExists(string filePath) => File.Exists(ES3IO.PathOf(filePath));

    public static bool KeyExists(string key) => ES3IO.LoadRoot(defaultFile)?.ContainsKey(key) == true;

    public static void Save<T>(string key, T value)
    {
        using (var writer = ES3Writer.Create(defaultFile, new ES3Settings()))
        {
            writer.Write<T>(key, value);
            writer.Save();
        }
    }

    public static T Load<T>(string key)
    {
        using (var reader = ES3Reader.Create(defaultFile))
            return reader.Read<T>(key);
    }
}

public class ES3Writer : IDisposable
{
    readonly string path;
    readonly JsonObject root;
    readonly Stack<JsonObject> open = new Stack<JsonObject>();
    JsonNode result;

    ES3Writer(string path)
    {
        this.path = path;
        root = ES3IO.LoadRoot(path) ?? new JsonObject();
    }

    /// <summary>Keys already in the file are kept; Save writes the file.</summary>
    public static ES3Writer Create(string filePath, ES3Settings settings) => new ES3Writer(filePath);

    public void Write<T>(string key, object value) => root[key] = Serialize(value, ES3TypeMgr.Get(typeof(T)));

    public void WriteProperty(string name, object value, ES3Type type) => open.Peek()[name] = Serialize(value, type);

    /// <summary>With no ES3Type given, the value's own type picks it.</summary>
    public void WriteProperty(string name, object value) => WriteProperty(name, value, value == null ? null : ES3TypeMgr.Get(value.GetType()));

    internal JsonNode Serialize(object value, ES3Type type)
    {
        if (value == null) return null;
        type.Write(value, this);
        return result;
    }

    internal void WritePrimitive(JsonNode node) => result = node;
    internal void StartObject() => open.Push(new JsonObject());
    internal void EndObject() => result = open.Pop();

    public void Save()
    {
        string full = ES3IO.PathOf(path);
        Directory.CreateDirectory(Path.GetDirectoryName(full));
        File.WriteAllText(full, root.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
    }

    public void Dispose() { }
}

public class ES3Reader : IDisposable
{
    readonly JsonObject root;
    internal JsonNode node, current;

    ES3Reader(JsonObject root) { this.root = root; }

    public static ES3Reader Create(string filePath) => new ES3Reader(ES3IO.LoadRoot(filePath) ?? throw new FileNotFoundException("No save file", filePath));

    public T Read<T>(string key)
    {
        if (!root.TryGetPropertyValue(key, out var value)) throw new KeyNotFoundException("Key \"" + key + "\" was not found in the file");
        current = value;
        return Read<T>(ES3TypeMgr.Get(typeof(T)));
    }

    /// <summary>The names of the object being read; each step makes that property the one Read reads.</summary>
    public IEnumerable<string> Properties
    {
        get
        {
            foreach (var pair in ((JsonObject)node).ToList())
            {
                current = pair.Value;
                yield return pair.Key;
            }
        }
    }

    public T Read<T>(ES3Type type)
    {
        JsonNode saved = node;
        node = current;
        try { return node == null ? default : (T)type.Read<T>(this); }
        finally { node = saved; }
    }

    public T Read<T>() => Read<T>(ES3TypeMgr.Get(typeof(T)));

    /// <summary>Leaves the current property unread.</summary>
    public void Skip() { }

    public void Dispose() { }
}

public abstract class ES3Type
{
    public readonly Type type;
    protected ES3Type(Type type) { this.type = type; }
    public abstract void Write(object obj, ES3Writer writer);
    public abstract object Read<T>(ES3Reader reader);
}

public abstract class ES3ObjectType : ES3Type
{
    protected ES3ObjectType(Type type) : base(type) { }
    protected abstract void WriteObject(object obj, ES3Writer writer);
    protected abstract void ReadObject<T>(ES3Reader reader, object obj);
    protected abstract object ReadObject<T>(ES3Reader reader);

    public override void Write(object obj, ES3Writer writer)
    {
        writer.StartObject();
        WriteObject(obj, writer);
        writer.EndObject();
    }

    public override object Read<T>(ES3Reader reader) => ReadObject<T>(reader);
}

/// <summary>Reading makes a new GameObject with the component and fills it.</summary>
public abstract class ES3ComponentType : ES3Type
{
    protected ES3ComponentType(Type type) : base(type) { }
    protected abstract void WriteComponent(object obj, ES3Writer writer);
    protected abstract void ReadComponent<T>(ES3Reader reader, object obj);

    public override void Write(object obj, ES3Writer writer)
    {
        writer.StartObject();
        WriteComponent(obj, writer);
        writer.EndObject();
    }

    public override object Read<T>(ES3Reader reader)
    {
        var component = new GameObject(type.Name).AddComponent(type);
        ReadComponent<T>(reader, component);
        return component;
    }
}

/// <summary>A List of a type that has an ES3Type; made when first asked for.</summary>
public class ES3ListType : ES3Type
{
    protected readonly ES3Type elementType;
    public ES3ListType(Type type, ES3Type elementType) : base(type) { this.elementType = elementType; }

    public override void Write(object obj, ES3Writer writer) =>
        writer.WritePrimitive(new JsonArray(((IEnumerable)obj).Cast<object>().Select(e => writer.Serialize(e, elementType)).ToArray()));

    public override object Read<T>(ES3Reader reader)
    {
        var list = (IList)Activator.CreateInstance(type);
        foreach (var item in ReadItems(reader, elementType)) list.Add(item);
        return list;
    }

    internal static List<object> ReadItems(ES3Reader reader, ES3Type elementType)
    {
        var items = new List<object>();
        foreach (var element in (JsonArray)reader.node)
        {
            reader.current = element;
            items.Add(reader.Read<object>(elementType));
        }
        return items;
    }
}

public class ES3ArrayType : ES3ListType
{
    public ES3ArrayType(Type type, ES3Type elementType) : base(type, elementType) { }

    public override object Read<T>(ES3Reader reader)
    {
        var items = ReadItems(reader, elementType);
        var array = Array.CreateInstance(type.GetElementType(), items.Count);
        for (int i = 0; i < items.Count; i++) array.SetValue(items[i], i);
        return array;
    }
}

public abstract class ES3PrimitiveType<V> : ES3Type
{
    protected ES3PrimitiveType() : base(typeof(V)) { }
    public override void Write(object obj, ES3Writer writer) => writer.WritePrimitive(JsonValue.Create((V)obj));
    public override object Read<T>(ES3Reader reader) => reader.node.GetValue<V>();
}

public class ES3Type_int : ES3PrimitiveType<int>
{
    public static ES3Type Instance;
    public ES3Type_int() { Instance = this; }
}

public class ES3Type_bool : ES3PrimitiveType<bool>
{
    public static ES3Type Instance;
    public ES3Type_bool() { Instance = this; }
}

public class ES3Type_string : ES3PrimitiveType<string>
{
    public static ES3Type Instance;
    public ES3Type_string() { Instance = this; }
}

namespace ES3Internal
{
    /// <summary>Every ES3Type subclass in the loaded assemblies, made once: element types before array types.</summary>
    public static class ES3TypeMgr
    {
        static Dictionary<Type, ES3Type> types;

        public static ES3Type Get(Type t)
        {
            if (types == null) Init();
            if (types.TryGetValue(t, out var es3)) return es3;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return types[t] = new ES3ListType(t, Get(t.GetGenericArguments()[0]));
            // Only registered ES3Type classes and List<> of them are handled, and any other type
            // throws here; Easy Save builds an ES3Type for such types at runtime, by reflection.
            throw new NotSupportedException("Easy Save has no ES3Type for " + t);
        }

        static void Init()
        {
            types = new Dictionary<Type, ES3Type>();
            var all = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch { return new Type[0]; } })
                .Where(t => typeof(ES3Type).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition && t.GetConstructor(Type.EmptyTypes) != null);
            foreach (var t in all.OrderBy(t => typeof(ES3ArrayType).IsAssignableFrom(t)))
            {
                var es3 = (ES3Type)Activator.CreateInstance(t);
                types[es3.type] = es3;
            }
        }
    }

    static class ES3IO
    {
        internal static string PathOf(string file) => Path.Combine(Application.persistentDataPath, file);

        internal static JsonObject LoadRoot(string file)
        {
            string full = PathOf(file);
            return File.Exists(full) ? JsonNode.Parse(File.ReadAllText(full)) as JsonObject : null;
        }
    }
}
