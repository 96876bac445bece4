/*
 * Boots the game, then runs each console line until input ends or the game quits.
 */
using System;

public static class Program
{
	public static void Main()
	{
		var host = new GameHost(Console.Out);
		host.Boot();
		string line;
		while ((line = Console.ReadLine()) != null && host.Execute(line)) { }
	}
}
