// The start: dotnet run --project host [-- SCENE], then commands on standard input (see README).
using System;

public static class Program
{
	public static int Main(string[] args)
	{
		using var host = new GameHost();
		host.Start(args.Length > 0 ? args[0] : "Title");
		string line;
		while ((line = Console.In.ReadLine()) != null)
		{
			if (!host.Command(line, Console.Out)) return 0;
		}
		host.Show(Console.Out);
		return 0;
	}
}
