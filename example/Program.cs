// The host program: sets up the engine stand-in and runs typed commands read from standard input.
using System;
using System.Linq;
using UnityEngine;

static class Program
{
    static void Main(string[] args)
    {
        Host.Setup(args.Contains("--debug"));
        string line;
        while (!EngineLoop.QuitRequested && (line = Console.ReadLine()) != null)
        {
            string output = Host.Command(line);
            if (output.Length > 0) Console.WriteLine(output);
        }
    }
}
