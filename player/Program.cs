// The start: boots Compubot's managers on the engine stand-in and runs the frame loop.
// Usage: dotnet run --project player [seconds of game time, default 10]
using System;
using System.Globalization;
using UnityEngine;

namespace Startup
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 10f;
			Managers managers = Boot.Start();
			Engine.RunSeconds(seconds);
			Console.WriteLine("Ran {0} frames ({1:0.0} s of game time) in scene '{2}'; managers initialized: {3}; exceptions: {4}",
				Time.frameCount, Time.time, Managers.Scene.CurrentSceneName, managers.IsInitialized, Engine.Exceptions.Count);
			return managers.IsInitialized && Engine.Exceptions.Count == 0 ? 0 : 1;
		}
	}
}
