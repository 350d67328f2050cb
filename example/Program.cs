// Example host: does the game server's part for the mod over the stand-ins in stubs/. It creates
// every plugin class in the mod assembly and runs their lifecycle, then reads standard input line
// by line: "login NAME IP [admin] [steam=ID] [slg=ID]", "logout NAME", "say NAME TEXT…" and chat
// commands typed as "NAME /SHORTCUT ARGS…". Blank lines and lines starting with # are skipped.
using System.Net;
using System.Reflection;
using Eco.Core;
using Eco.Core.Plugins.Interfaces;
using Eco.Core.Utils;
using Eco.Gameplay.GameActions;
using Eco.Gameplay.Players;
using Eco.Gameplay.Systems.Messaging.Chat.Commands;

// The first argument, if given, names the server folder. It is created and made current before any
// plugin exists, so Configs, Logs and every path the mod or the log builds from the current
// directory land inside it.
Directory.CreateDirectory(args.Length > 0 ? args[0] : ".");
Directory.SetCurrentDirectory(args.Length > 0 ? args[0] : ".");
Directory.CreateDirectory("Configs");
Directory.CreateDirectory("Logs");

// The mod assembly is reached through a type it contains. Each concrete class in it that
// implements IServerPlugin is created with its parameterless constructor, in the order GetTypes
// returns.
var mod = typeof(Eco.Welbeto.CoreDirector).Assembly;
foreach (var type in mod.GetTypes().Where(t => typeof(IServerPlugin).IsAssignableFrom(t) && !t.IsAbstract))
    PluginManager.Plugins.Add((IServerPlugin)Activator.CreateInstance(type)!);
// Initialize runs on every initializable plugin before FireInitialized. Anything queued through
// RunWhenInitialized during Initialize, such as CoreDirector's post-init pass, therefore runs only
// once all plugins are set up.
foreach (var plugin in PluginManager.Plugins.OfType<IInitializablePlugin>())
    plugin.Initialize(new TimedTask());
PluginManager.FireInitialized();
// One status line is printed for each IModKitPlugin.
foreach (var plugin in PluginManager.Plugins.OfType<IModKitPlugin>())
    Console.WriteLine($"[host] {plugin} ({plugin.GetCategory()}): {plugin.GetStatus()}");

// Each public static method marked ChatSubCommand on a ChatCommandHandler class is keyed by its
// shortcut, ignoring case, so "/IPLOG-CSV" finds "iplog-csv". ToDictionary throws at startup if
// two methods share a shortcut.
var commands = mod.GetTypes()
    .Where(t => t.GetCustomAttribute<ChatCommandHandlerAttribute>() != null)
    .SelectMany(t => t.GetMethods(BindingFlags.Public | BindingFlags.Static))
    .Where(m => m.GetCustomAttribute<ChatSubCommandAttribute>() != null)
    .ToDictionary(m => m.GetCustomAttribute<ChatSubCommandAttribute>()!.Shortcut, StringComparer.OrdinalIgnoreCase);

string? line;
while ((line = Console.ReadLine()) != null)
{
    // Empty entries are dropped, so runs of spaces collapse: "say ana hello  world" posts "hello
    // world".
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0 || words[0].StartsWith('#'))
        continue;
    // Every handled line is echoed. Host reads output up to the "> sync" echo to know a batch is
    // done.
    Console.WriteLine("> " + line.Trim());

    if (words[0] == "login" && words.Length >= 3 && IPAddress.TryParse(words[2], out var address))
    {
        var user = FindUser(words[1]);
        if (user == null)
        {
            // Ids are count plus one, so users get 1, 2, 3 in login order. The tests rely on this,
            // e.g. the third user bob linking as User:3.
            user = new User { Id = UserManager.Users.Count + 1, Name = words[1] };
            UserManager.Users.Add(user);
        }
        // The |= keeps admin on for later logins that omit "admin".
        user.IsAdmin |= words.Contains("admin");
        // "steam=765" yields "765". When the word is absent, the id from an earlier login is kept;
        // slg= works the same way.
        user.SteamId = words.FirstOrDefault(w => w.StartsWith("steam="))?[6..] ?? user.SteamId;
        user.SlgId = words.FirstOrDefault(w => w.StartsWith("slg="))?[4..] ?? user.SlgId;
        // Each login replaces the connection, so the address is always the one from the latest
        // login.
        user.Client = new Client(address);
        user.IsOnline = true;
        UserManager.OnUserLoggedIn.Invoke(user);
    }
    else if (words.Length < 2 || FindUser(words[words[0] is "logout" or "say" ? 1 : 0]) is not User user)
        Console.WriteLine("[host] not understood: a known user's name or a login line was expected.");
    else if (words[0] == "logout")
    {
        user.IsOnline = false;
        UserManager.OnUserLoggedOut.Invoke(user);
    }
    else if (words[0] == "say")
        ActionUtil.PerformAction(new ChatSent { Citizen = user, Message = string.Join(' ', words[2..]) });
    else if (words[1].StartsWith('/'))
        RunCommand(user, words[1][1..], words[2..]);
    else
        Console.WriteLine("[host] not understood: login, logout, say or NAME /COMMAND.");
}

// Returns the first user whose name matches exactly, case-sensitively, or null.
static User? FindUser(string name) => UserManager.Users.FirstOrDefault(u => u.Name == name);

// Dispatches a chat command as the server does: by shortcut, behind its level, with each argument
// converted to its parameter's type.
void RunCommand(User user, string shortcut, string[] arguments)
{
    if (!commands.TryGetValue(shortcut, out var method))
    {
        user.Msg($"Unknown command /{shortcut}.");
        return;
    }
    // Only Admin-level commands are checked here; User-level ones run for anyone.
    if (method.GetCustomAttribute<ChatSubCommandAttribute>()!.Level == ChatAuthorizationLevel.Admin && !user.IsAdmin)
    {
        user.Msg($"/{shortcut} is for admins only.");
        return;
    }
    // The first parameter receives the calling user and is skipped. The remaining count must match
    // the argument count exactly.
    var parameters = method.GetParameters().Skip(1).ToArray();
    if (arguments.Length != parameters.Length)
    {
        user.Msg($"/{shortcut} takes {parameters.Length} argument(s): {string.Join(", ", parameters.Select(p => p.Name))}.");
        return;
    }
    var values = new List<object> { user };
    for (int i = 0; i < parameters.Length; i++)
    {
        // bool parameters go through bool.TryParse, User parameters through a name lookup, and all
        // others receive the raw word. A failed parse or an unknown name yields null and the
        // command is refused.
        object? value = parameters[i].ParameterType == typeof(bool) ? (bool.TryParse(arguments[i], out var b) ? b : null)
            : parameters[i].ParameterType == typeof(User) ? FindUser(arguments[i])
            : arguments[i];
        if (value == null)
        {
            user.Msg($"/{shortcut}: '{arguments[i]}' is not a valid {parameters[i].Name}.");
            return;
        }
        values.Add(value);
    }
    // Exceptions thrown inside the command arrive wrapped in TargetInvocationException. Only the
    // inner message is printed, and the input loop carries on.
    try { method.Invoke(null, values.ToArray()); }
    catch (TargetInvocationException e) { Console.WriteLine($"[host] /{shortcut} failed: {e.InnerException?.Message}"); }
}
