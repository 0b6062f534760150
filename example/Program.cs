using System;

/// <summary>
/// The start: a console player that loads the Menu and reads the player's commands from standard input.
/// </summary>
public static class Program
{
    public static void Main()
    {
        ConsolePlayer player = new ConsolePlayer(Console.Out);
        player.Start();

        string line;
        bool playing = true;
        while (playing && (line = Console.ReadLine()) != null)
        {
            try
            {
                playing = player.Execute(line);
            }
            catch (ArgumentException e)
            {
                Console.WriteLine(e.Message);
            }
        }
    }
}
