// Stand-in for the Android device's host: it installs GarteVel.Droid on the Android stand-in,
// starts it the way Android does (the [Application] class, then the MainLauncher activity), and
// takes a user's touches from standard input, printing the screen after each:
//   screen | tap <view-id> [n] | type <view-id> <text> | button positive|negative|neutral
//   menu <item-id> | back | network on|off | pick <file> | quit
// (pick: the picker or camera the app opened answers with that file)
// The device keeps its own data (settings file, database) in its data folder; on first start its
// settings point the app at the ERP server replacement, with Remember me on.
using System;
using System.IO;
using AndroidStandIn;
using GarteVel.Helpers;

namespace AndroidDevice
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string server = "http://127.0.0.1:8069/";
            string db = "abd";
            string data = Environment.GetEnvironmentVariable("GARTEVEL_DEVICE_DIR") ?? Path.Combine(AppContext.BaseDirectory, "device");
            bool reset = false;
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--server": server = args[++i]; break;
                    case "--db": db = args[++i]; break;
                    case "--data": data = args[++i]; break;
                    case "--reset": reset = true; break;
                    default:
                        Console.Error.WriteLine("usage: AndroidDevice [--server URL] [--db NAME] [--data DIR] [--reset]");
                        return 2;
                }
            }
            if (!server.EndsWith("/")) server += "/";
            if (reset && Directory.Exists(data)) Directory.Delete(data, true);
            Directory.CreateDirectory(data);

            // The app's private storage: its preferences file and (through HOME, in MyDocuments) its database.
            string home = Path.Combine(data, "home");
            Directory.CreateDirectory(Path.Combine(home, "Documents"));
            Environment.SetEnvironmentVariable("HOME", home);
            string settingsFile = Environment.GetEnvironmentVariable("GARTEVEL_SETTINGS_FILE");
            if (string.IsNullOrEmpty(settingsFile))
                Environment.SetEnvironmentVariable("GARTEVEL_SETTINGS_FILE", settingsFile = Path.Combine(data, "settings.json"));
            // First start: the settings point at the server replacement (never at the hosts the code
            // names) and Remember me is on, so the login screen keeps that server and database.
            if (!File.Exists(settingsFile))
            {
                Settings.APIBaseUrl = server;
                Settings.DB = db;
                Settings.RememberMe = true;
            }

            Device.Start(typeof(GarteVel.Droid.AppStart).Assembly, dataDirectory: data);
            Console.Write(Device.Screen());
            Device.Settle();
            Console.Write(Device.Screen());

            bool echo = Console.IsInputRedirected;
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                if (echo) Console.WriteLine("$ " + line);
                string[] parts = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
                try
                {
                    switch (parts[0])
                    {
                        case "quit":
                            return Device.Ui.Crashes.Count == 0 ? 0 : 1;
                        case "screen":
                            Device.Settle();
                            break;
                        case "tap":
                            Device.Tap(Arg(parts, 1), parts.Length > 2 ? int.Parse(parts[2]) : (int?)null);
                            break;
                        case "type":
                            Device.Type(Arg(parts, 1), parts.Length > 2 ? parts[2] : string.Empty);
                            break;
                        case "button":
                            Device.Button(Arg(parts, 1));
                            break;
                        case "menu":
                            Device.Menu(Arg(parts, 1));
                            break;
                        case "back":
                            Device.Back();
                            break;
                        case "network":
                            Device.SetNetwork(Arg(parts, 1) == "on");
                            break;
                        case "pick":
                            Device.Pick(line.Substring(4).Trim());
                            break;
                        default:
                            Console.WriteLine("?? commands: screen, tap <id> [n], type <id> <text>, button positive|negative|neutral, menu <id>, back, network on|off, pick <file>, quit");
                            continue;
                    }
                }
                catch (Exception ex) when (ex is ArgumentException || ex is InvalidOperationException || ex is FormatException)
                {
                    Console.WriteLine("?? " + ex.Message);
                    continue;
                }
                Console.Write(Device.Screen());
            }
            return Device.Ui.Crashes.Count == 0 ? 0 : 1;
        }

        static string Arg(string[] parts, int index)
        {
            if (parts.Length <= index) throw new ArgumentException($"'{parts[0]}' needs an argument.");
            return parts[index];
        }
    }
}
