/*
 * Keeps named settings as JSON elements in memory, loaded once from the file and written back as a
 * whole on every SetValue.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace App.DragDrop
{
    /// <summary>
    /// Named values kept in a JSON file; each change is written at once.
    /// </summary>
    internal sealed class SettingsStore
    {
        private readonly string filePath;
        private readonly Dictionary<string, JsonElement> values = new Dictionary<string, JsonElement>();

        public SettingsStore(string filePath)
        {
            this.filePath = filePath;
            if (File.Exists(filePath))
            {
                // A file that holds JSON null leaves the empty dictionary in place.
                values = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(filePath)) ?? values;
            }
        }

        public T? GetValue<T>(string key)
        {
            // An absent key gives default(T) instead of throwing.
            return values.TryGetValue(key, out JsonElement value) ? value.Deserialize<T>() : default;
        }

        public void SetValue(string key, object value)
        {
            values[key] = JsonSerializer.SerializeToElement(value);
            // GetFullPath gives even a bare file name a folder, so the directory to create is
            // never null.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(filePath))!);
            File.WriteAllText(filePath, JsonSerializer.Serialize(values));
        }
    }
}
