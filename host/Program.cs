// The host program: starts the game as Unity's player would and reads one command a line from
// standard input (see GameSession and README.md).
using System;

namespace GameHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var session = GameSession.Start();
            Console.WriteLine("game started; commands: show, click PATH, type PATH TEXT, slide PATH VALUE, tap X Y, drag X1 Y1 X2 Y2, wait SECONDS, pause, resume, quit");
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string said = session.Execute(line);
                if (said == null) return 0;
                if (said.Length > 0) Console.Write(said.EndsWith("\n") ? said : said + "\n");
                Console.Out.Flush();
            }
            session.Execute("quit");
            return 0;
        }
    }
}
