// Stand-in for Unity's assets: Resources (text files from the project's Resources folders; sprites, clips and prefabs are blank placeholders named after their path),
// asset bundles (a bundle file that exists answers blank placeholders), Caching (an empty cache), audio and animation (state is kept, nothing is played), and WWW (real HTTP).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
	internal static class Assets
	{
		internal static Object Blank(Type type, string name)
		{
			if (type == typeof(GameObject) || type == typeof(Object))
			{
				var go = new GameObject(name, false) { blankPrefab = true };
				foreach (var held in Engine.PrefabComponents.Keys.Where(k => k.Item2 == name)) go.AddComponent(held.Item1);
				return go;
			}
			if (typeof(Component).IsAssignableFrom(type)) return ((GameObject)Blank(typeof(GameObject), name)).GetComponent(type);
			if (type.IsAbstract || !typeof(Object).IsAssignableFrom(type)) return null;
			var o = (Object)Activator.CreateInstance(type, true);
			o.name = name;
			return o;
		}
		internal static Object Copy(Object original)
		{
			var o = (Object)Activator.CreateInstance(original.GetType(), true);
			o.name = original.name + "(Clone)";
			if (original is TextAsset t) ((TextAsset)o).content = t.content;
			return o;
		}
	}

	public class TextAsset : Object
	{
		internal byte[] content = new byte[0];
		public TextAsset() { }
		public TextAsset(string text) { content = Encoding.UTF8.GetBytes(text); }
		public string text => Encoding.UTF8.GetString(content).TrimStart('\uFEFF');
		public byte[] bytes => content;
	}
	public class Texture : Object { public int width => 2; public int height => 2; }
	public class Texture2D : Texture
	{
		public Texture2D() { }
		public Texture2D(int width, int height, TextureFormat format, bool mipChain) { }
		public void ReadPixels(Rect source, int destX, int destY) { }
		public void Apply() { }
		public byte[] EncodeToPNG() => Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==");
	}
	public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
	public class Sprite : Object
	{
		public Texture2D texture { get; private set; } = new Texture2D();
		public Rect rect => new Rect(0, 0, 2, 2);
		public Vector2 pivot => new Vector2(1, 1);
		public Bounds bounds => new Bounds(Vector3.zero, new Vector3(2, 2, 0));
	}
	public class Material : Object { }
	public class AnimationClip : Object { public float length => 1f; }
	public class AudioClip : Object { public float length => 1f; }

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public float time { get; set; }
		double endsAt = double.MinValue;
		/// <summary>A clip plays for its length (a loop until stopped).</summary>
		public bool isPlaying => Time.time < endsAt || (loop && endsAt != double.MinValue);
		public void Play() => endsAt = clip == null ? double.MinValue : Time.time + clip.length;
		public void Play(ulong delay) => Play();
		public void PlayDelayed(float delay) => Play();
		public void PlayOneShot(AudioClip clip) => endsAt = Math.Max(endsAt, Time.time + (clip == null ? 0f : clip.length));
		public void PlayOneShot(AudioClip clip, float volumeScale) => PlayOneShot(clip);
		public void Stop() => endsAt = double.MinValue;
		public void Pause() => Stop();
	}

	/// <summary>Animation state is kept: a state's normalizedTime grows by 1 a second of game time.</summary>
	public struct AnimatorStateInfo
	{
		internal string state;
		public float normalizedTime { get; internal set; }
		public float length => 1f;
	}

	public class Animator : Behaviour
	{
		string state = "";
		float startedAt;
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		public float speed { get; set; } = 1f;
		public void Play(string stateName) => Play(stateName, -1, 0f);
		public void Play(string stateName, int layer) => Play(stateName, layer, 0f);
		public void Play(string stateName, int layer, float normalizedTime) { state = stateName; startedAt = Time.time - normalizedTime; }
		public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0f) => Play(stateNameHash.ToString(), layer, normalizedTime);
		public void PlayInFixedTime(string stateName, int layer = -1, float fixedTime = 0f) => Play(stateName, layer, fixedTime);
		public void SetTrigger(string name) { parameters[name] = true; Play(name); }
		public void SetFloat(string name, float value) => parameters[name] = value;
		public float GetFloat(string name) => parameters.TryGetValue(name, out var v) ? (float)v : 0f;
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { state = state, normalizedTime = (Time.time - startedAt) * speed };
		public void Update(float deltaTime) { }
	}

	public class Animation : Behaviour
	{
		string playing;
		float startedAt = float.MinValue;
		public AnimationClip clip { get; set; }
		public bool isPlaying => playing != null && Time.time - startedAt < 1f;
		public bool Play() => Play(clip?.name ?? "");
		public bool Play(string animation) { playing = animation; startedAt = Time.time; return true; }
		public bool IsPlaying(string name) => playing == name && isPlaying;
		public void Stop() { playing = null; }
		public void Stop(string name) { if (playing == name) playing = null; }
		public AnimationClip GetClip(string name) => new AnimationClip { name = name };
	}

	public class Camera : Behaviour
	{
	}

	public class Collider2D : Behaviour { }
	public class BoxCollider2D : Collider2D { public Vector2 size { get; set; } public Vector2 offset { get; set; } }
	public class Rigidbody2D : Component
	{
		public Vector2 velocity { get; set; }
	}

	public static class Resources
	{
		static string FindFile(string path)
		{
			foreach (var root in Engine.ResourceFolders)
			{
				var dir = Path.GetDirectoryName(Path.Combine(root, path));
				if (!Directory.Exists(dir)) continue;
				var file = Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault(f => !f.EndsWith(".meta"));
				if (file != null) return file;
			}
			return null;
		}
		/// <summary>Without a type, the file's kind (or the folder's name: sounds, sprites, textures) says what the asset is; else a prefab.</summary>
		public static Object Load(string path)
		{
			var p = path.ToLowerInvariant();
			var type = p.Contains("sound") || p.Contains("audio") || p.Contains("bgm") || p.Contains("voice") ? typeof(AudioClip)
				: p.Contains("sprite") || p.Contains("image") ? typeof(Sprite) : p.Contains("texture") ? typeof(Texture2D) : typeof(Object);
			return Load(path, type);
		}
		public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
		public static Object Load(string path, Type type)
		{
			var file = FindFile(path);
			if (type == typeof(TextAsset) || (type == typeof(Object) && file != null && !file.EndsWith(".prefab")))
				return file == null ? null : new TextAsset { name = Path.GetFileName(path), content = File.ReadAllBytes(file) };
			return Assets.Blank(type, Path.GetFileName(path));
		}
		public static T[] LoadAll<T>(string path) where T : Object => new[] { Load<T>(path) };
		public static Object[] LoadAll(string path) => new[] { Load(path) };
		public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
	}

	public class AssetBundleCreateRequest : AsyncOperation { public AssetBundle assetBundle { get; internal set; } }

	/// <summary>A bundle file that exists answers blank placeholders for its assets, as Resources does.</summary>
	public class AssetBundle : Object
	{
		internal byte[] data = new byte[0];
		public static AssetBundle LoadFromFile(string path) => File.Exists(path) ? new AssetBundle { name = Path.GetFileName(path), data = File.ReadAllBytes(path) } : null;
		public static AssetBundleCreateRequest LoadFromFileAsync(string path) => new AssetBundleCreateRequest { assetBundle = LoadFromFile(path) };
		public static AssetBundle LoadFromMemory(byte[] binary) => binary == null ? null : new AssetBundle { data = binary };
		public bool Contains(string name) => true;
		public Object LoadAsset(string name) => LoadAsset(name, typeof(GameObject));
		public T LoadAsset<T>(string name) where T : Object => (T)LoadAsset(name, typeof(T));
		public Object LoadAsset(string name, Type type)
		{
			if (type == typeof(AssetBundleManifest)) return new AssetBundleManifest { name = name, bundles = Encoding.UTF8.GetString(data).Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).ToArray() };
			return Assets.Blank(type, Path.GetFileNameWithoutExtension(name));
		}
		/// <summary>A placeholder bundle file may list the names of the assets it holds (the sprites of an atlas), one a line after its first line.</summary>
		string[] Names() => Encoding.UTF8.GetString(data).Split('\n').Skip(1).Select(l => l.Trim()).Where(l => l.Length > 0).ToArray();
		public T[] LoadAllAssets<T>() where T : Object => Names().Select(n => LoadAsset<T>(n)).ToArray();
		public Object[] LoadAllAssets() => Names().Select(n => LoadAsset(n)).ToArray();
		public T[] LoadAssetWithSubAssets<T>(string name) where T : Object => new[] { LoadAsset<T>(name) }.Concat(LoadAllAssets<T>()).ToArray();
		public Object[] LoadAssetWithSubAssets(string name, Type type) => new[] { LoadAsset(name, type) }.Concat(Names().Select(n => LoadAsset(n, type))).ToArray();
		public void Unload(bool unloadAllLoadedObjects) { }
	}
	/// <summary>A manifest bundle's placeholder file lists its bundle names, one a line; a name not listed has the zero hash, as in Unity.</summary>
	public class AssetBundleManifest : Object
	{
		internal string[] bundles = new string[0];
		public string[] GetAllAssetBundles() => bundles;
		public Hash128 GetAssetBundleHash(string assetBundleName)
		{
			uint h = 2166136261;
			foreach (char c in assetBundleName) h = (h ^ c) * 16777619;
			return new Hash128 { value = bundles.Contains(assetBundleName) ? h | 0x10000000u : 0u };
		}
	}
	public struct Hash128
	{
		internal uint value;
		public override string ToString() => value.ToString("x8") + new string('0', 24);
	}

	/// <summary>Unity's download cache: always empty here.</summary>
	public static class Caching
	{
		public static bool CleanCache() => true;
		public static bool ready => true;
	}

	/// <summary>A form posted as application/x-www-form-urlencoded.</summary>
	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public Dictionary<string, string> headers { get; } = new Dictionary<string, string>();
		public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
		public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
		public byte[] data => Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value))));
	}

	/// <summary>Real HTTP: the request is made when the WWW is created, so that every run repeats the same frames.</summary>
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		public string url { get; }
		public string error { get; private set; }
		public byte[] bytes { get; private set; } = new byte[0];
		public string text => Encoding.UTF8.GetString(bytes);
		public bool isDone => true;
		public float progress => 1f;
		public override bool keepWaiting => false;
		public AssetBundle assetBundle => error == null ? AssetBundle.LoadFromMemory(bytes) : null;
		public Texture2D texture => new Texture2D();

		public WWW(string url) : this(url, (byte[])null, null) { }
		public WWW(string url, WWWForm form) : this(url, form?.data, form?.headers) { }
		public WWW(string url, byte[] postData) : this(url, postData, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			try
			{
				var req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
				if (postData != null) req.Content = new ByteArrayContent(postData) { Headers = { ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/x-www-form-urlencoded") } };
				if (headers != null) foreach (var h in headers) if (!h.Key.StartsWith("Content-")) req.Headers.TryAddWithoutValidation(h.Key, h.Value);
				using var res = client.Send(req);
				bytes = res.Content.ReadAsByteArrayAsync().Result;
				if (!res.IsSuccessStatusCode) error = (int)res.StatusCode + " " + res.ReasonPhrase;
			}
			catch (Exception e) { error = e.InnerException?.Message ?? e.Message; }
		}
		public void Dispose() { }
	}
}
