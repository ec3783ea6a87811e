// The start: Unity's part of starting the game (build scene 1, the title; build scene 2, the world), see GameStart.
public static class Program
{
    public static void Main()
    {
        GameStart.Register();
        GameStart.Run(System.Console.Out);
    }
}
