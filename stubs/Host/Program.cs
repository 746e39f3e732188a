// The start's command line (part of the stand-in for the Unity player): starts the game, then reads commands from
// a script file or typed lines until "quit" or the end of input.
//   click X Y | drag X1 Y1 X2 Y2 | hold X Y SECONDS | key K | wait SECONDS | command NAME | screen | quit      (pixels, top-left origin)
using System;
using System.IO;
using System.Linq;
using UnityEngine;

namespace TalreLin.Host
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string data = "data", layer = "Default", script = null, backend = null;
			int[] size = { 1024, 768 };
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--data") data = args[++i];
				else if (args[i] == "--layer") layer = args[++i];
				else if (args[i] == "--backend") backend = args[++i];
				else if (args[i] == "--size") size = args[++i].Split('x').Select(int.Parse).ToArray();
				else script = args[i];
			}
			GameHost.Start(data, layer, size[0], size[1], backend);
			Console.WriteLine("started through: " + string.Join(" > ", GameHost.SceneLoads));
			Console.WriteLine(GameHost.ScreenText());
			var input = script != null ? new StreamReader(script) : Console.In;
			for (string line; (line = input.ReadLine()) != null && !EngineHost.QuitRequested;)
			{
				var w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
				if (w.Length == 0 || w[0].StartsWith("#")) continue;
				var n = w.Skip(1).Select(v => float.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var f) ? f : 0f).ToArray();
				switch (w[0])
				{
					case "click": GameHost.Click(n[0], n[1]); break;
					case "drag": GameHost.Drag(n[0], n[1], n[2], n[3]); break;
					case "hold": GameHost.Hold(n[0], n[1], n[2]); break;
					case "key": GameHost.Key(Enum.Parse<KeyCode>(w[1], true)); break;
					case "wait": GameHost.Wait(n[0]); break;
					case "command": FamilyHost.Command(w[1]); break;
					case "screen": Console.WriteLine(GameHost.ScreenText()); break;
					case "quit": return 0;
					default: Console.WriteLine("commands: click X Y | drag X1 Y1 X2 Y2 | hold X Y SECONDS | key K | wait SECONDS | command NAME | screen | quit"); break;
				}
			}
			return 0;
		}
	}
}
