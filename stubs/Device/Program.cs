// Stand-in device console: `dotnet run --project stubs/Device -- [--data DIR]`, then one command a line on stdin.
using System;
namespace StandInDevice
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // The app's own console output goes to stderr (as logcat), the screen to stdout.
            var screen = Console.Out;
            Console.SetOut(Console.Error);
            int i = Array.IndexOf(args, "--data");
            var phone = Phone.Start(i >= 0 && i + 1 < args.Length ? args[i + 1] : null);
            screen.Write(phone.FirstScreen);
            if (phone.Screen() != phone.FirstScreen) screen.Write(phone.Screen());
            for (string line; (line = Console.ReadLine()) != null;)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                if (line == "quit") break;
                screen.WriteLine("> " + line);
                try { screen.Write(phone.Run(line)); }
                catch (Exception e) { screen.WriteLine("error: " + e.Message); }
            }
            Environment.Exit(0);
            return 0;
        }
    }
}
