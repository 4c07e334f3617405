// Stand-in for Unity's runtime services: Time (fixed 1/30 s frames), Debug (to standard error), Application, Screen, Input, PlayerPrefs (a file under GAME_DATA_DIR), Android bindings (no Java runtime), Social (no signed-in user).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class Time
	{
		static double now;
		public static float deltaTime => (float)Engine.FrameTime;
		public static float time => (float)now;
		public static int frameCount { get; private set; }
		internal static void Advance(double dt) { now += dt; frameCount++; }
		internal static void Reset() { now = 0; frameCount = 0; }
	}

	public static class Debug
	{
		public static bool isDebugBuild => true;
		public static void Log(object message) => Write("", message);
		public static void Log(object message, Object context) => Write("", message);
		public static void LogWarning(object message) => Write("Warning: ", message);
		public static void LogWarning(object message, Object context) => Write("Warning: ", message);
		public static void LogError(object message) => Write("Error: ", message);
		public static void LogError(object message, Object context) => Write("Error: ", message);
		public static void LogException(Exception exception) => Write("Exception: ", exception);
		public static void LogFormat(string format, params object[] args) => Write("", string.Format(format, args));
		public static void Break() { }
		public static void Assert(bool condition) { if (!condition) Write("Assertion failed", ""); }
		static void Write(string kind, object message) => Console.Error.WriteLine(kind + (message ?? "Null"));
	}

	public enum RuntimePlatform { OSXEditor = 0, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

	public static class Application
	{
		/// <summary>The folder named by the setting GAME_DATA_DIR (default: a folder under the user's home).</summary>
		public static string persistentDataPath
		{
			get
			{
				var dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-data");
				Directory.CreateDirectory(dir);
				return dir;
			}
		}
		public static RuntimePlatform platform => RuntimePlatform.Android;
		public static bool isShowingSplashScreen => false;
		public static bool isPlaying => true;
		public static string version => "1.0.0";
		public static int targetFrameRate { get; set; } = 30;
		/// <summary>Set once the game asks to quit; the host ends its run.</summary>
		public static bool quitRequested { get; private set; }
		public static void Quit() { quitRequested = true; Debug.Log("[Application] Quit"); }
		public static void OpenURL(string url) => Debug.Log("[Application] OpenURL " + url);
	}

	public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

	public static class Screen
	{
		public static int width => 640;
		public static int height => 1136;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public static class Input
	{
		static int touchedFrame = -1;
		/// <summary>The host's tap: the screen counts as touched in the next frame.</summary>
		public static void Touch() => touchedFrame = Time.frameCount + 1;
		public static bool GetMouseButtonDown(int button) => button == 0 && Time.frameCount == touchedFrame;
		public static bool GetButtonDown(string buttonName) => buttonName == "Fire1" && GetMouseButtonDown(0);
		public static int touchCount => 0;
		public static Touch GetTouch(int index) => new Touch();
	}
	/// <summary>No finger touches the screen here: the host's taps go to the UI's handlers.</summary>
	public struct Touch
	{
		public Vector2 position { get; set; }
	}

	/// <summary>Kept in one file, shared_prefs/PlayerPrefs.json under Application.persistentDataPath: a folder that the game's own cache clear (the files of that path) does not reach, as on a device.</summary>
	public static class PlayerPrefs
	{
		class Store { public Dictionary<string, int> ints { get; set; } = new(); public Dictionary<string, float> floats { get; set; } = new(); public Dictionary<string, string> strings { get; set; } = new(); }
		static Store store;
		static string FilePath => Path.Combine(Application.persistentDataPath, "shared_prefs", "PlayerPrefs.json");
		static Store Data
		{
			get
			{
				if (store == null) store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) : new Store();
				return store;
			}
		}
		internal static void Reload() => store = null;
		static void Remove(string key) { Data.ints.Remove(key); Data.floats.Remove(key); Data.strings.Remove(key); }
		public static void SetInt(string key, int value) { Remove(key); Data.ints[key] = value; Save(); }
		public static void SetFloat(string key, float value) { Remove(key); Data.floats[key] = value; Save(); }
		public static void SetString(string key, string value) { Remove(key); Data.strings[key] = value; Save(); }
		public static int GetInt(string key, int defaultValue = 0) => Data.ints.TryGetValue(key, out var v) ? v : defaultValue;
		public static float GetFloat(string key, float defaultValue = 0f) => Data.floats.TryGetValue(key, out var v) ? v : defaultValue;
		public static string GetString(string key, string defaultValue = "") => Data.strings.TryGetValue(key, out var v) ? v : defaultValue;
		public static bool HasKey(string key) => Data.ints.ContainsKey(key) || Data.floats.ContainsKey(key) || Data.strings.ContainsKey(key);
		public static void DeleteKey(string key) { Remove(key); Save(); }
		public static void DeleteAll() { store = new Store(); Save(); }
		public static void Save()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Data));
		}
	}

	/// <summary>There is no Java runtime: a class answers null/default, unless a stand-in for it is registered (only a test's own call registers one).</summary>
	public class AndroidJavaObject : IDisposable
	{
		/// <summary>Java class name → a stand-in that answers (method, arguments).</summary>
		public static readonly Dictionary<string, Func<string, object[], object>> JavaClasses = new Dictionary<string, Func<string, object[], object>>();
		readonly string className;
		public AndroidJavaObject(string className, params object[] args) { this.className = className; }
		object Invoke(string methodName, object[] args) => JavaClasses.TryGetValue(className, out var f) ? f(methodName, args) : null;
		public void Call(string methodName, params object[] args) => Invoke(methodName, args);
		public T Call<T>(string methodName, params object[] args) => Invoke(methodName, args) is T t ? t : default(T);
		public void CallStatic(string methodName, params object[] args) => Invoke(methodName, args);
		public T CallStatic<T>(string methodName, params object[] args) => Invoke(methodName, args) is T t ? t : default(T);
		public T Get<T>(string fieldName) => default(T);
		public T GetStatic<T>(string fieldName) => default(T);
		public void Dispose() { }
	}
	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
	}

	/// <summary>Scene files are not written: a scene is built from Engine.Scenes.</summary>
	public static class SceneManager
	{
		public static void LoadScene(string sceneName) => Engine.LoadScene(sceneName);
		public static Scene GetActiveScene() => new Scene { name = Engine.activeScene };
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser { bool authenticated { get; } string userName { get; } string id { get; } void Authenticate(Action<bool> callback); }
	public interface IAchievement { string id { get; set; } double percentCompleted { get; set; } void ReportProgress(Action<bool> callback); }
	public interface IScore { long value { get; set; } string leaderboardID { get; set; } }
	public interface ILeaderboard { string id { get; set; } IScore[] scores { get; } void LoadScores(Action<bool> callback); }

	class LocalUser : ILocalUser
	{
		public bool authenticated => false;
		public string userName => "";
		public string id => "";
		public void Authenticate(Action<bool> callback) => callback?.Invoke(false);
	}
	class Leaderboard : ILeaderboard
	{
		public string id { get; set; }
		public IScore[] scores => new IScore[0];
		public void LoadScores(Action<bool> callback) => callback?.Invoke(false);
	}
}

namespace UnityEngine
{
	using UnityEngine.SocialPlatforms;
	/// <summary>Game Center / Google Play Games: a local user that is not authenticated; reports are refused.</summary>
	public static class Social
	{
		public static ILocalUser localUser { get; } = new LocalUser();
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) => callback?.Invoke(false);
		public static void ReportScore(long score, string board, Action<bool> callback) => callback?.Invoke(false);
		public static void ShowLeaderboardUI() => Debug.Log("[Social] ShowLeaderboardUI");
		public static ILeaderboard CreateLeaderboard() => new Leaderboard();
	}
}
