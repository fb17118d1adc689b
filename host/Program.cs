// The start: the Unity player's part for this one scene, driven by typed commands.
using System;

public static class Program
{
    public static void Main()
    {
        Player.Start();
        Player.Run(Console.In, Console.Out);
    }
}
