using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using UnityEngine;

// Runs the game's scene as the engine would, about 60 frames a second, and shows the LCD in the console.
public static class Program {
	
	/// <summary>
	/// Scene.Load unloads any earlier scene before building this one.
	/// </summary>
	public static void Main(){
		Scene.Load();
		Stopwatch clock = Stopwatch.StartNew();
		string shown = null;
		while(true){
			// Takes at most 16 keys that are already waiting, without blocking. All of them count
			// as down in this one frame.
			KeyCode[] keys = Enumerable.Range(0, 16).TakeWhile(_ => Console.KeyAvailable)
				.Select(_ => ToKeyCode(Console.ReadKey(true).Key)).ToArray();
			Engine.Frame((float)clock.Elapsed.TotalSeconds, keys);
			string lcd = Lcd();
			if(lcd != shown){
				Console.WriteLine(lcd);
				shown = lcd;
			}
			Thread.Sleep(16);
		}
	}
	
	private static KeyCode ToKeyCode(ConsoleKey key){
		KeyCode code;
		if(key == ConsoleKey.Spacebar){return KeyCode.Space;}
		// Keys with a KeyCode of the same name map by name. The rest give KeyCode.None, which
		// still counts as any key.
		return Enum.TryParse(key.ToString(), out code) ? code : KeyCode.None;
	}
	
	// gameover and pressanykey frames, score digits, life frames, then the lit segments
	public static string Lcd(){
		Func<string, int> frame = name => (GameObject.Find(name).GetComponent("AnimatedSprite") as AnimatedSprite).animFrame;
		string score = string.Concat(Enumerable.Range(0, 6).Reverse().Select(i => frame("score" + i)));
		string lives = string.Concat(Enumerable.Range(1, 5).Select(i => frame("life" + i)));
		var lit = UnityEngine.Object.FindObjectsOfType(typeof(LCSprite)).Cast<LCSprite>()
			.Where(s => s.renderer.material.color.a == LCSprite.activeColor.a).Select(s => s.gameObject.name);
		return "gameover " + frame("gameover") + " pressanykey " + frame("pressanykey") + " score " + score
			+ " lives " + lives + " | " + string.Join(" ", lit);
	}
	
}
