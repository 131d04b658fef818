namespace Heel.Example
{
    using System;

    /// <summary>
    ///     The start: reads a player's commands from standard input, one a line, until it ends or
    ///     the player quits.
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            var host = new Host();
            Console.WriteLine("Commands: " + string.Join(", ", Host.Usage.Keys) + "; anything else goes " +
                "to the game's console, such as heel.");
            string line;
            while ((line = Console.ReadLine()) != null && host.Run(line))
            {
            }

            host.Stop();
        }
    }
}
