using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests {
	
	private Main main = Scene.Load();
	private float time = 1;
	
	// one frame, a 60th of a second after the last, with these keys down
	private void Frame(params KeyCode[] keys){
		time += 1 / 60f;
		Engine.Frame(time, keys);
	}
	
	[Fact]
	public void StartShowsTheTitleWithAMaterialForEachSegment(){
		Frame();
		Assert.Equal("gameover 1 pressanykey 2 score 000000 lives 00000 | ", Program.Lcd());
		var sprites = Object.FindObjectsOfType(typeof(LCSprite)).Cast<LCSprite>().ToArray();
		Assert.Equal(sprites.Length, sprites.Select(s => s.renderer.material).Distinct().Count());
	}
	
}
