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
	readonly GameServer own;
	public GameServer Server => own ?? Host.Server;

	/// <summary>serverData: another folder of answers for the server stand-in (default: stubs/Server/data).</summary>
	public GameRun(string scene = "Title", string dataDir = null, string serverData = null)
	{
		DataDir = dataDir ?? Directory.CreateTempSubdirectory("game-test").FullName;
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
		if (serverData != null)
		{
			own = new GameServer(serverData);
			own.Start();
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", own.Url);
		}
		ForgetSingletons();
		Host.Start(scene);
	}

	/// <summary>A copy of the server stand-in's answers, to change for one test.</summary>
	public static string CopyServerData()
	{
		var to = Directory.CreateTempSubdirectory("game-server").FullName;
		var from = Path.Combine(GameHost.ProjectRoot, "stubs", "Server", "data");
		foreach (var file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
		{
			var target = Path.Combine(to, Path.GetRelativePath(from, file));
			Directory.CreateDirectory(Path.GetDirectoryName(target));
			File.Copy(file, target);
		}
		return to;
	}

	/// <summary>A new process would start without the game's static singletons and Java objects: drop them.</summary>
	static void ForgetSingletons()
	{
		foreach (var type in GameHost.Game.GetTypes().Where(t => !t.ContainsGenericParameters))
			foreach (var f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				if (!f.IsInitOnly && !f.IsLiteral && (f.FieldType.Assembly == GameHost.Game && f.FieldType.IsClass || f.FieldType == typeof(AndroidJavaObject))) f.SetValue(null, null);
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
		for (double t = 0; t < seconds; t += Engine.FrameTime)
		{
			var go = Engine.AllObjects().FirstOrDefault(g => g.activeInHierarchy && GameHost.PathOf(g).EndsWith(pathEnd));
			if (go != null) return go;
			Engine.Step();
		}
		return null;
	}

	/// <summary>Splash, the terms on a first start (agreed), then the start button.</summary>
	public void TapStart()
	{
		if (WaitFor("ModalAgreement/yesButton", 20) != null) Tap("ModalCanvas/ModalAgreement/yesButton");
		Assert.True(this.Until(() => Screen().Contains("\"Ver. "), 20));
		Assert.True(Tap("TitleSceneManager/startObject"));
	}

	/// <summary>The start as a player makes it: the Title scene from splash to the map change (the news closed), as every other scene expects.</summary>
	public GameRun ThroughTitle()
	{
		TapStart();
		Assert.NotNull(WaitFor("ModalWebView/closeButton", 60));
		Tap("ModalCanvas/ModalWebView/closeButton");
		Assert.True(this.Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "Title", 30));
		return this;
	}

	public void Dispose()
	{
		Host.Dispose();
		own?.Dispose();
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
	}
}

public static class GameRunExtensions
{
	/// <summary>Runs frames until the condition holds (at most the given seconds of game time).</summary>
	public static bool Until(this GameRun run, Func<bool> condition, float seconds = 60f)
	{
		for (double t = 0; t < seconds && !condition(); t += Engine.FrameTime) Engine.Step();
		return condition();
	}
}
