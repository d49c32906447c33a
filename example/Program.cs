/// <summary>
/// Plays a scene from typed input: "dotnet run --project example [Level|Sandbox] &lt; input.txt".
/// After each input line it prints what the screen shows.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        var host = new Host(args.Length > 0 ? args[0] : "Level");
        string line;
        while ((line = System.Console.ReadLine()) != null)
        {
            if (host.Play(line))
            {
                System.Console.WriteLine(host.Screen());
            }
        }
        return 0;
    }
}
