using System;

/// <summary>
/// Starts the game as Unity would and plays the lines typed on standard input (see README).
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Player player = new Player(Scene.Build(), Console.Out);
        player.Run(1f);
        string line;
        while (!player.Quit && (line = Console.ReadLine()) != null)
            player.Command(line);
    }
}
