using System.Diagnostics;
using System.Text;

namespace Eco.Welbeto.Loggers.Tests
{
    /// <summary>
    /// Runs the example host, which loads the mod as the game server does, in a fresh temporary
    /// server folder and in a process of its own, since the mod's settings and users are static.
    /// </summary>
    internal sealed class Host : IDisposable
    {
        private readonly Process process;

        public Host(Action<string>? setup = null)
        {
            Folder = Directory.CreateTempSubdirectory("welbeto-").FullName;
            setup?.Invoke(Folder);
            var start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            start.ArgumentList.Add(System.IO.Path.Combine(AppContext.BaseDirectory, "Example.dll"));
            start.ArgumentList.Add(Folder);
            process = Process.Start(start)!;
            Startup = Send("");
        }

        public string Folder { get; }

        /// <summary>What the host printed while it loaded and initialized the plugins.</summary>
        public string Startup { get; }

        /// <summary>Sends the input lines and returns what the host printed while handling them.</summary>
        public string Send(string lines)
        {
            process.StandardInput.WriteLine(lines);
            process.StandardInput.WriteLine("sync");
            var output = new StringBuilder();
            string? line;
            while ((line = process.StandardOutput.ReadLine()) != null && line != "> sync")
                output.AppendLine(line);
            return output.ToString();
        }

        public string PathOf(params string[] parts) => System.IO.Path.Combine([Folder, .. parts]);

        public string Read(params string[] parts) => File.ReadAllText(PathOf(parts));

        public static void Write(string folder, string file, string text)
        {
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(System.IO.Path.Combine(folder, file))!);
            File.WriteAllText(System.IO.Path.Combine(folder, file), text);
        }

        public void Dispose()
        {
            process.StandardInput.Close();
            process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            Directory.Delete(Folder, true);
        }
    }
}
