// Starts the game: the host makes the first scene, then each line of standard input is one
// command. It ends at the end of input or when the game quits.
using System;

class Program
{
    static void Main()
    {
        var host = new Host();
        Console.WriteLine("HexMerge started: click NAME, escape, slider NAME VALUE, toggle NAME on|off, wait SECONDS, show");
        string line;
        while (!host.Quit && (line = Console.ReadLine()) != null)
        {
            string output = host.Execute(line);
            if (output.Length > 0) Console.WriteLine(output);
        }
        Console.WriteLine(host.Quit ? "HexMerge quit" : "end of input");
    }
}
