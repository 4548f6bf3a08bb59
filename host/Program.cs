// Starts the game: loads level 0, then plays each line of standard input as a command (see Host.Run).
using System;

static class Program
{
	static void Main()
	{
		Host.Start();
		string line;
		while ((line = Console.In.ReadLine()) != null)
		{
			try
			{
				Host.Run(line);
			}
			catch (ArgumentException e)
			{
				Console.Error.WriteLine(e.Message);
			}
		}
	}
}
