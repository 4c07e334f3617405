using System;
using System.IO;
using System.Linq;
using System.Reflection;
using GameServerStub;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>One start of the game, as the host does it: its own data folder, the server stand-in on a free port, a scene.</summary>
public sealed class GameRun : IDisposable
{
	public readonly string DataDir;
	public readonly GameHost Host = new GameHost();
	public GameServer Server => Host.Server;

	public GameRun(string scene = "Title", string dataDir = null)
	{
		DataDir = dataDir ?? Directory.CreateTempSubdirectory("game-test").FullName;
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
		ForgetSingletons();
		Host.Start(scene);
	}

	/// <summary>A new process would start without the game's static singletons: drop them (the ones that hold a game object).</summary>
	static void ForgetSingletons()
	{
		foreach (var type in GameHost.Game.GetTypes().Where(t => !t.ContainsGenericParameters))
			foreach (var f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				if (!f.IsInitOnly && !f.IsLiteral && f.FieldType.Assembly == GameHost.Game && f.FieldType.IsClass) f.SetValue(null, null);
	}

	public void Wait(float seconds) => Host.Wait(seconds);

	public bool Tap(string path)
	{
		var pressed = GameHost.Tap(path);
		Engine.Step();
		return pressed;
	}

	public string Screen()
	{
		var w = new StringWriter();
		Host.Show(w);
		return w.ToString();
	}

	/// <summary>Waits (up to the given seconds) until an active object's path ends with the given text.</summary>
	public GameObject WaitFor(string pathEnd, float seconds = 30f)
	{
		for (float t = 0; t < seconds; t += Engine.FrameTime)
		{
			var go = Engine.AllObjects().FirstOrDefault(g => g.activeInHierarchy && GameHost.PathOf(g).EndsWith(pathEnd));
			if (go != null) return go;
			Engine.Step();
		}
		return null;
	}

	public void Dispose() => Host.Dispose();
}
