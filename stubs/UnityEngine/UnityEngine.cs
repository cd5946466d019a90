// A plain stand-in for the Unity engine, not the engine: only the members that the game's scripts call,
// and the little the engine does as host (frames that run Start, then Update; the time; the keys down).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	
	public class Object {
		public static Object[] FindObjectsOfType(Type type){
			return Engine.objects.SelectMany(o => o.components).Where(type.IsInstanceOfType).ToArray();
		}
	}
	
	public class Component : Object {
		public GameObject gameObject;
		public Transform transform { get { return gameObject.transform; } }
		public Renderer renderer { get { return gameObject.GetComponent("Renderer") as Renderer; } }
		public AudioSource audio { get { return gameObject.GetComponent("AudioSource") as AudioSource; } }
	}
	
	public class MonoBehaviour : Component {
		internal bool started;
		
		public static void print(object message){
			// This stub writes to standard output, unlike Unity, where print goes to the engine's
			// log; the tests read it by redirecting Console.
			Console.WriteLine(message);
		}
	}
	
	public class Transform : Component {
		public Transform parent;
	}
	
	public class GameObject : Object {
		public string name;
		public string tag;
		public Transform transform;
		internal List<Component> components = new List<Component>();
		
		public GameObject(){
			Engine.objects.Add(this);
			transform = AddComponent("Transform") as Transform;
		}
		
		public static GameObject Find(string name){
			// This stub matches on the name only; Unity also skips inactive objects and treats a
			// name containing a slash as a path through the hierarchy.
			return Engine.objects.FirstOrDefault(o => o.name == name);
		}
		
		public static GameObject[] FindGameObjectsWithTag(string tag){
			return Engine.objects.Where(o => o.tag == tag).ToArray();
		}
		
		private static Dictionary<string, Type> types = new Dictionary<string, Type>();
		
		public Component AddComponent(string className){
			Type type;
			if(!types.TryGetValue(className, out type)){
				type = types[className] = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes())
					.First(t => t.Name == className && typeof(Component).IsAssignableFrom(t));
			}
			Component component = (Component)Activator.CreateInstance(type);
			component.gameObject = this;
			components.Add(component);
			return component;
		}
		
		public Component GetComponent(string type){
			return components.FirstOrDefault(c => c.GetType().Name == type);
		}
	}
	
	public class Renderer : Component {
		public Material material = new Material();
	}
	
	public class Material : Object {
		public Color color;
		private Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
		private Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();
		
		public Material(){
		}
		
		public Material(Material source){
			color = source.color;
			offsets = new Dictionary<string, Vector2>(source.offsets);
			scales = new Dictionary<string, Vector2>(source.scales);
		}
		
		public void SetTextureOffset(string propertyName, Vector2 offset){ offsets[propertyName] = offset; }
		public Vector2 GetTextureOffset(string propertyName){ return offsets[propertyName]; }
		public void SetTextureScale(string propertyName, Vector2 scale){ scales[propertyName] = scale; }
		public Vector2 GetTextureScale(string propertyName){ return scales[propertyName]; }
	}
	
	public struct Color {
		public float r, g, b, a;
		public Color(float r, float g, float b, float a){
			this.r = r; this.g = g; this.b = b; this.a = a;
		}
	}
	
	public struct Vector2 {
		public float x, y;
		public Vector2(float x, float y){
			this.x = x; this.y = y;
		}
	}
	
	public class AudioClip : Object {
	}
	
	public class AudioSource : Component {
		public AudioClip clip;
		/// <summary>
		/// This stub plays nothing, unlike Unity, which plays the clip set on the source.
		/// </summary>
		public void Play(){
		}
	}
	
	public static class Time {
		public static float time;
	}
	
	public enum KeyCode { None, Space, UpArrow, DownArrow, RightArrow, LeftArrow, D, Q, S, Z }
	
	public static class Input {
		internal static KeyCode[] keysDown = new KeyCode[0];
		public static bool anyKeyDown { get { return keysDown.Length > 0; } }
		public static bool GetKeyDown(KeyCode key){ return keysDown.Contains(key); }
	}
	
	public static class Mathf {
		public static int Min(int a, int b){ return Math.Min(a, b); }
		public static int Max(int a, int b){ return Math.Max(a, b); }
		public static int Abs(int value){ return Math.Abs(value); }
		public static float Pow(float f, float p){ return MathF.Pow(f, p); }
	}
	
	public static class Random {
		/// <summary>
		/// This stub gives a number from 0 up to but not including 1, while Unity's value can also
		/// be exactly 1.
		/// </summary>
		public static float value { get { return System.Random.Shared.NextSingle(); } }
	}
	
	// The host's side: what the engine does between the scripts' calls.
	public static class Engine {
		internal static List<GameObject> objects = new List<GameObject>();
		
		// one frame at this time, with these keys down (KeyCode.None for any other key):
		// Start once on each behaviour not yet started, those that Start adds included, then Update on each
		public static void Frame(float time, params KeyCode[] keys){
			Time.time = time;
			Input.keysDown = keys;
			MonoBehaviour[] fresh;
			while((fresh = Behaviours().Where(b => !b.started).ToArray()).Length > 0){
				foreach(MonoBehaviour behaviour in fresh){
					behaviour.started = true;
					Call(behaviour, "Start");
				}
			}
			foreach(MonoBehaviour behaviour in Behaviours()){
				Call(behaviour, "Update");
			}
			Input.keysDown = new KeyCode[0];
		}
		
		// drops the loaded objects, so that a scene can be loaded afresh
		public static void Unload(){
			objects.Clear();
		}
		
		private static MonoBehaviour[] Behaviours(){
			return objects.SelectMany(o => o.components).OfType<MonoBehaviour>().ToArray();
		}
		
		private static void Call(MonoBehaviour behaviour, string method){
			behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
		}
	}
}
