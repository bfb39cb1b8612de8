// Starts the game: `dotnet run --project host`, then one player's command a line on standard input.
using System;

public static class Program
{
	public static int Main(string[] args)
	{
		var host = new GameHost();
		Console.Write(host.Screen());
		string line;
		while (!host.Quit && (line = Console.ReadLine()) != null)
		{
			if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#"))
				continue;
			Console.WriteLine("> " + line.Trim());
			try
			{
				Console.Write(host.Do(line));
			}
			catch (Exception e)
			{
				Console.WriteLine("error: " + (e.InnerException ?? e).Message);
			}
		}
		return 0;
	}
}
