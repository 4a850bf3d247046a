// Stand-in for Easy Save 3 (ES3, ES3Settings): each save file is a JSON object of key → value under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

/// <summary>Only JSON files under the persistent data path exist here, so the settings choose nothing else.</summary>
public class ES3Settings
{
    public ES3Settings(params Enum[] settings) { }
}

/// <summary>The file is read on every call (no cache), so a deleted data folder is seen at once.</summary>
public static class ES3
{
    public enum Format { JSON }
    public enum Location { File }
    public enum Directory { PersistentDataPath }

    public static void Save<T>(string key, T value, string path, ES3Settings settings)
    {
        JObject file = Read(path) ?? new JObject();
        file[key] = value == null ? JValue.CreateNull() : JToken.FromObject(value, Serializer);
        string full = FullPath(path);
        System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(full));
        File.WriteAllText(full, file.ToString(Formatting.Indented));
    }

    public static T Load<T>(string key, string path, ES3Settings settings)
    {
        JObject file = Read(path) ?? throw new FileNotFoundException($"File \"{path}\" could not be found.", FullPath(path));
        if (!file.TryGetValue(key, out JToken token))
            throw new KeyNotFoundException($"Key \"{key}\" was not found in file \"{path}\".");
        return token.ToObject<T>(Serializer);
    }

    public static bool KeyExists(string key, string path) => Read(path)?.ContainsKey(key) ?? false;

    public static bool FileExists(string path) => File.Exists(FullPath(path));

    public static void DeleteFile(string path)
    {
        if (FileExists(path)) File.Delete(FullPath(path));
    }

    /// <summary>Removes the key from the file at that path.</summary>
    public static void DeleteKey(string key, string path, ES3Settings settings)
    {
        JObject file = Read(path);
        if (file == null || !file.Remove(key)) return;
        File.WriteAllText(FullPath(path), file.ToString(Formatting.Indented));
    }

    /// <summary>A relative path such as "save0.scs" lies in the persistent data folder.</summary>
    static string FullPath(string path)
    {
        if (path == null) throw new ArgumentNullException(nameof(path));
        return System.IO.Path.Combine(UnityEngine.Application.persistentDataPath, path);
    }

    static JObject Read(string path)
    {
        string full = FullPath(path);
        return File.Exists(full) ? JObject.Parse(File.ReadAllText(full)) : null;
    }

    static readonly JsonSerializer Serializer = JsonSerializer.Create(new JsonSerializerSettings
    {
        ContractResolver = new FieldsResolver(),
    });

    /// <summary>Objects are written as Unity serializes them: public and [SerializeField] fields, no
    /// properties (Vector3.normalized would loop).</summary>
    sealed class FieldsResolver : DefaultContractResolver
    {
        protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization) =>
            type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(f => (f.IsPublic || f.IsDefined(typeof(UnityEngine.SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly)
                .Select(f =>
                {
                    JsonProperty p = CreateProperty(f, memberSerialization);
                    p.Readable = p.Writable = true;
                    return p;
                })
                .ToList();
    }
}
