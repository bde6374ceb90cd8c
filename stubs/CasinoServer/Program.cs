// Stand-in for the game's casino server (www.gameserver.example/gamingapi4.php): starts it on loopback until Ctrl+C.
// Usage: CasinoServer [address] [tournament-seconds] [pause-seconds]
// The address defaults to the game's own setting, the environment variable POWERDIAMONDS_SERVER, else http://127.0.0.1:8080.
using System;
using System.Threading;

namespace CasinoServer
{
    static class Program
    {
        static void Main(string[] args)
        {
            string address = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("POWERDIAMONDS_SERVER") ?? "http://127.0.0.1:8080";
            TimeSpan length = TimeSpan.FromSeconds(args.Length > 1 ? int.Parse(args[1]) : 600);
            TimeSpan pause = TimeSpan.FromSeconds(args.Length > 2 ? int.Parse(args[2]) : 60);

            using (Server server = new Server(address, length, pause))
            {
                ManualResetEvent quit = new ManualResetEvent(false);
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; quit.Set(); };
                server.Start();
                Console.WriteLine("Casino server stand-in on " + server.Address + " (Ctrl+C ends it)");
                quit.WaitOne();
            }
        }
    }
}
