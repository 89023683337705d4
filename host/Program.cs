// The start: dotnet run --project host. Commands come one a line from standard input.
using System;
using System.Text;

namespace Host
{
    static class Program
    {
        static void Main()
        {
            Console.OutputEncoding = Encoding.UTF8;
            Game.Start();
            foreach (var line in Game.Output()) Console.WriteLine(line);
            string command;
            while (!UnityEngine.Engine.quit && (command = Console.ReadLine()) != null)
            {
                if (command.Trim().Length == 0 || command.TrimStart().StartsWith("#")) continue;
                Console.WriteLine("> " + command);
                foreach (var line in Game.Run(command)) Console.WriteLine(line);
            }
        }
    }
}
