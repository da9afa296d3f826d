// The game's start: builds the scene, then runs a frame (or a counted run of frames) for each line of
// standard input and prints one status line after it.
public static class Program
{
    public static void Main()
    {
        Scene.Start();
        for (string line; (line = System.Console.ReadLine()) != null;)
        {
            Scene.Run(line);
            System.Console.WriteLine(Scene.Status());
        }
    }
}
