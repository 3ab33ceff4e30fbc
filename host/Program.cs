// The start: what the Unity player does on a phone. Reads the settings from environment variables, builds
// the first scene and runs the frame loop (about 50 frames a second), while a reader thread queues the
// player's commands from standard input; the loop runs them between frames.
//
// Settings: GAME_HOST (127.0.0.1), GAME_PORT (8888), HTTP_URL (http://127.0.0.1:8081/api/game/),
// HOST_MAP (ipinfo.io=127.0.0.1:8081), DATA_DIR (./data), FIRST_SCENE (Main_2); FB_USER_ID and FB_TOKEN are
// read by the Facebook stand-in at sign-in.
// Commands: show | click PATH | type PATH TEXT | toggle PATH on|off | slide PATH VALUE | wait SECONDS |
// load SCENE | quit.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Console.OutputEncoding = System.Text.Encoding.UTF8;
            var commands = new ConcurrentQueue<string>();
            var reader = new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null) commands.Enqueue(line);
                commands.Enqueue("quit");
            });
            reader.IsBackground = true;

            Player.Start(Settings.FromEnvironment());
            reader.Start();
            while (!Player.Quitting)
            {
                while (!Player.Quitting && commands.TryDequeue(out var command))
                {
                    Console.Write(Player.Run(command));
                    Console.Out.Flush();
                }
                if (!Player.Quitting) Player.Step();
            }
            return 0;
        }
    }
}
