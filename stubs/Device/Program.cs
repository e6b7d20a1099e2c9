// The console "device" (no counterpart on a phone): `dotnet run --project stubs/Device -- [--pref KEY=VALUE]...`
// starts the app and then takes one command a line from standard input, printing the screen after each.
using System;
using System.Collections.Generic;

namespace Device
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			var prefs = new List<string>();
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--pref" && i + 1 < args.Length) prefs.Add(args[++i]);
				else { Console.Error.WriteLine("usage: Device [--pref KEY=VALUE]..."); return 2; }
			}

			var phone = new Phone();
			Console.WriteLine(phone.Start(prefs.ToArray()));
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				if (line.Trim() == "quit") break;
				if (line.Trim().Length == 0) continue;
				Console.WriteLine(phone.Execute(line));
			}
			return 0;
		}
	}
}
