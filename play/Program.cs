using System;
using System.IO;
using UnityEngine;

// The start: does Unity's part (scenes, seed, data folder, frames) and runs typed commands from standard input.
public static class Program
{
    public static void Main(string[] args)
    {
        string data = Environment.GetEnvironmentVariable("PAKO_DATA");
        if (string.IsNullOrEmpty(data)) data = Path.Combine(Directory.GetCurrentDirectory(), "playdata");
        Directory.CreateDirectory(data);
        Application.persistentDataPath = data;
        Scenes.Register();
        Engine.Reset();
        UnityEngine.Random.InitState(1234);
        Engine.LoadScene(args.Length > 0 ? args[0] : "resolution");
        Console.WriteLine(Commands.Status());
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            Console.WriteLine(Commands.Execute(line));
        }
    }
}
