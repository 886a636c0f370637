// Stand-in for the phone: the console is its screen and keyboard (see Phone). Start it with the
// server's address: dotnet run --project stubs/Launcher -- http://127.0.0.1:5080
using System;
using System.Linq;

namespace ZendeTix.Launcher
{
    public static class Program
    {
        const string Help = @"Commands:
  show                      the page on top
  enter <entry> <text>      type text into an entry (x:Name, or #N for the Nth entry shown)
  done <entry>              the keyboard's action key on an entry
  tap <name or text>        tap a button, toolbar item or tappable text (outside: beside a popup;
                            A > B: the B nearest to A)
  item <list> <n>           tap row n of a list (list: x:Name, or #N for the Nth list)
  tapin <list> <n> [what]   tap a button or tappable view inside row n
  swipe <list> <n> <action> swipe row n and choose an action
  pull <list>               pull a list down to refresh it
  toggle <switch>           flip a switch
  togglein <list> <n>       flip the switch inside row n
  pick <radio or picker> <n>  choose option n (#N: the Nth picker or radio group)
  tab <n>                   choose tab n
  back                      the back key
  scan <text>               hold a code in front of the scanner
  media <path>              the file the gallery picks next
  network <on|off>          the phone's network (Internet or none)
  help, quit
#N and row numbers n count from 0: #0 is the first entry, 0 the first row.";

        public static int Main(string[] args)
        {
            var server = (args.FirstOrDefault() ?? Environment.GetEnvironmentVariable("ZENDETIX_SERVER") ?? "http://127.0.0.1:5080").TrimEnd('/');
            var phone = new Phone();
            phone.Start(server, server.Replace("http://", "ws://") + "/api/WSChat", server + "/");
            Console.WriteLine(phone.Screen());
            Console.WriteLine("Type help for the commands.");
            while (true)
            {
                Console.Write("> ");
                var line = Console.ReadLine();
                if (line == null) return 0;
                var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0) continue;
                string Rest(int from) => string.Join(" ", words.Skip(from));
                try
                {
                    switch (words[0])
                    {
                        case "quit": return 0;
                        case "help": Console.WriteLine(Help); continue;
                        case "show": break;
                        case "enter": phone.Enter(words[1], Rest(2)); break;
                        case "done": phone.Done(Rest(1)); break;
                        case "tap": phone.Tap(Rest(1)); break;
                        case "item": phone.TapItem(words[1], int.Parse(words[2])); break;
                        case "tapin": phone.TapInItem(words[1], int.Parse(words[2]), words.Length > 3 ? Rest(3) : null); break;
                        case "pull": phone.Pull(Rest(1)); break;
                        case "swipe": phone.Swipe(words[1], int.Parse(words[2]), Rest(3)); break;
                        case "toggle": phone.Toggle(Rest(1)); break;
                        case "togglein": phone.ToggleInItem(words[1], int.Parse(words[2])); break;
                        case "pick": phone.Pick(words[1], int.Parse(words[2])); break;
                        case "tab": phone.Tab(int.Parse(words[1])); break;
                        case "back": phone.Back(); break;
                        case "scan": phone.Scan(Rest(1)); break;
                        case "media": phone.PickMedia(Rest(1)); continue;
                        case "network": Xamarin.Essentials.Connectivity.SetState(words[1] == "off" ? Xamarin.Essentials.NetworkAccess.None : Xamarin.Essentials.NetworkAccess.Internet); phone.Settle(); break;
                        default: Console.WriteLine("Unknown command; type help."); continue;
                    }
                }
                catch (Exception e) when (e is ArgumentException || e is IndexOutOfRangeException || e is FormatException || e is InvalidOperationException)
                {
                    Console.WriteLine(e.Message);
                    continue;
                }
                Console.WriteLine(phone.Screen());
            }
        }
    }
}
