// Small working replacement for the mod framework that the mod uses (Eco.EM.Framework): settings
// files as JSON with type names, group permissions, and a line in the server log.
using Newtonsoft.Json;

namespace Eco.EM.Framework.FileManager
{
    public static class FileManager<T> where T : new()
    {
        private static readonly JsonSerializerSettings settings = new() { TypeNameHandling = TypeNameHandling.Objects, Formatting = Formatting.Indented };

        private static string PathOf(string folder, string name) => Path.Combine(folder, name + ".json");

        /// <summary>A missing file reads as a new T with its default values; a malformed one throws.</summary>
        public static T ReadTypeHandledFromFile(string folder, string name)
        {
            var path = PathOf(folder, name);
            if (!File.Exists(path)) return new T();
            return JsonConvert.DeserializeObject<T>(File.ReadAllText(path), settings);
        }

        public static void WriteTypeHandledToFile(T value, string folder, string name)
        {
            Directory.CreateDirectory(folder);
            File.WriteAllText(PathOf(folder, name), JsonConvert.SerializeObject(value, settings));
        }
    }
}

namespace Eco.EM.Framework.Groups
{
    public class SimpleGroupUser { }

    public interface IGroupAuthorizable
    {
        string Identifier { get; }
        bool BlackListed { get; set; }
        bool Permit(SimpleGroupUser user);
    }
}

namespace Eco.EM.Framework.Logging
{
    public static class Log
    {
        /// <summary>Writes the line to the server log only.</summary>
        public static void LogMe(string message) => Eco.Shared.Logging.Log.Write(Eco.Shared.Logging.Log.LogType.Info, message);
    }
}
