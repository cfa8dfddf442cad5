using System;

public static class Program
{
    public static void Main()
    {
        Console.WriteLine("The scene is not built yet.");
    }
}
