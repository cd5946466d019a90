using System.Linq;
using UnityEngine;

// Does the engine's part of loading the game's scene: the objects that the scripts look up by name.
public static class Scene {
	
	public static Main Load(){
		Engine.Unload();
		Material lcd = new Material();
		
		for(int n=1; n<=11; n++){
			Create("hero_base" + n, "LCSprite", lcd);
			Create("hero_arm" + n, "LCSprite", lcd);
		}
		
		string[] parts = {"skull", "armL02", "armR02", "shoulderL01", "shoulderR01", "shoulderL02", "shoulderR02",
			"shoulderL03", "shoulderR03", "handL01", "handR01", "handL03", "handR03"};
		string[] ownArms = {"armL01", "armR01", "armL03", "armR03"};
		for(int n=1; n<=20; n++){
			// Only the first, third and fifth slots of each row of five get their own armL01,
			// armR01, armL03 and armR03. For n = 7, 6 % 5 % 2 = 1, so it gets none, and its poses
			// light those of slot 8.
			foreach(string part in (n-1) % 5 % 2 == 0 ? parts.Concat(ownArms) : parts){
				Create("squel_" + part + "_" + n, "LCSprite", lcd).tag = "LCSquelSprite";
			}
		}
		
		// bullet lanes: 0 to 2 along the left rows, 3 to 7 up the columns, 8 to 10 along the right rows
		for(int lane=0; lane<=10; lane++){
			// Lanes 3 to 7 have four cells and the rest have five, 50 bullets in all.
			for(int cell=1; cell <= (lane >= 3 && lane <= 7 ? 4 : 5); cell++){
				Create("bullet" + lane + "_" + cell, "LCSprite", lcd);
			}
		}
		
		string[] texts = {"score0", "score1", "score2", "score3", "score4", "score5",
			"life1", "life2", "life3", "life4", "life5", "pressanykey", "gameover"};
		foreach(string text in texts){
			Create(text, "AnimatedSprite", new Material());
		}
		
		GameObject game = new GameObject();
		game.name = "main";
		game.AddComponent("AudioSource");
		Main main = game.AddComponent("Main") as Main;
		main.clipStep = new AudioClip();
		main.clipAttack = new AudioClip();
		return main;
	}
	
	private static GameObject Create(string name, string script, Material material){
		GameObject created = new GameObject();
		created.name = name;
		(created.AddComponent("Renderer") as Renderer).material = material;
		created.AddComponent(script);
		return created;
	}
	
}
