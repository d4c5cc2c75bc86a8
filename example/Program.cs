// Starts the game as the Unity player would and reads the player's commands from stdin, one a line.
using System;

namespace AdventureHost
{
    public static class Program
    {
        public static void Main()
        {
            Host.Start();
            string line;
            while ((line = Console.ReadLine()) != null && Host.Command(line, Console.Out))
            {
            }
        }
    }
}
