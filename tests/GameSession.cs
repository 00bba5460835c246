using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Trunks.Tests
{
    // Plays a script in the game stand-in, as its start command does, and returns what it printed.
    public static class GameSession
    {
        /// <summary>
        /// Console.Out is shared by the whole process, which is why the assembly turns off test
        /// parallelization: two sessions at once would print into each other's writer.
        /// </summary>
        public static string Play(string script)
        {
            var output = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(output);
            try
            {
                Game.Run(script);
            }
            finally
            {
                // This is restored in finally, so a script that throws does not leave later tests
                // printing into this writer.
                Console.SetOut(console);
            }
            return output.ToString();
        }

        // The time of the first printed line that contains the text.
        public static float TimeOf(string output, string text)
        {
            string line = output.Split('\n').First(l => l.Contains(text));
            // Lines begin with a bracketed time such as "[1.50]". First throws when no line
            // contains the text.
            return float.Parse(Regex.Match(line, @"^\[(\d+\.\d+)\]").Groups[1].Value);
        }

        public static int Count(string output, string text) => output.Split('\n').Count(l => l.Contains(text));
    }
}
