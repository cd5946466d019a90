/*
 * Tests that drive the game one frame at a time through the stub engine and check what it shows
 * through the example's console line (Program.Lcd) and through Main's public fields. xUnit builds
 * a new instance for each test, so each test starts from a fresh scene made by Scene.Load. Frame
 * advances a private clock by a 60th of a second, and Step runs frames until the game's step
 * counter moves. The helpers set up a board by writing Main's fields directly: StartGame leaves
 * the title and turns off random spawns, Put places a skeleton, and Lane fires a shot across a
 * board that is otherwise full. The engine's object list is static, so the assembly attribute
 * stops tests from running in parallel.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests {
	
	/// <summary>
	/// Scene.Load first clears the engine's objects, so the previous test's scene is gone.
	/// </summary>
	private Main main = Scene.Load();
	/// <summary>
	/// Tests that need to jump ahead in time add seconds here directly, between frames.
	/// </summary>
	private float time = 1;
	
	// one frame, a 60th of a second after the last, with these keys down
	private void Frame(params KeyCode[] keys){
		time += 1 / 60f;
		Engine.Frame(time, keys);
	}
	
	// the frames up to the next step of the game
	private void Step(){
		int step = main.currentStep;
		// Never returns if the game's step stops advancing, for example while the game is over.
		while(main.currentStep == step){ Frame(); }
	}
	
	private void StartGame(){
		// The first frame runs Start and shows the title; the next one passes KeyCode.None, which
		// still counts as a key because anyKeyDown only checks that some key was passed.
		Frame();
		Frame(KeyCode.None);
		Frame();
		// With spawns turned off, the only skeletons on the board are the ones a test puts there.
		main.nextStepToSpawn = -1;
	}
	
	private void Shoot(){
		// Waits until the shooting pose has ended, so that the Space press can fire.
		while(main.heroShooting > 0){ Frame(); }
		Frame(KeyCode.Space);
	}
	
	// a skeleton in this slot that acts in that many steps
	private void Put(int slot, int actIn){
		// Slots 0 to 19 hold rows of five; slots 0 to 4 are the top row. State 2 is a standing
		// skeleton, state 0 an empty slot.
		main.squelPos[slot] = new Main.Squel{state = 2, life = 4, startStep = main.currentStep + actIn};
	}
	
	// the lit segments whose names start so, as the example's console line shows them
	private static string Lit(string prefix){
		// The text after " | " is the list of lit segment names.
		return string.Join(" ", Program.Lcd().Split(" | ")[1].Split(' ').Where(name => name.StartsWith(prefix)));
	}
	
	private static AnimatedSprite Text(string name){
		return GameObject.Find(name).GetComponent("AnimatedSprite") as AnimatedSprite;
	}
	
	[Fact]
	public void StartShowsTheTitleWithAMaterialForEachSegment(){
		Frame();
		Assert.Equal("gameover 1 pressanykey 2 score 000000 lives 00000 | ", Program.Lcd());
		var sprites = UnityEngine.Object.FindObjectsOfType(typeof(LCSprite)).Cast<LCSprite>().ToArray();
		// Scene gives every segment the same material, so this count only matches if each segment
		// got its own copy.
		Assert.Equal(sprites.Length, sprites.Select(s => s.renderer.material).Distinct().Count());
	}
	
	[Fact]
	public void AnyKeyOnTheTitleStartsAGame(){
		StartGame();
		Assert.Equal("gameover 1 pressanykey 3 score 000000 lives 00000 | hero_base6", Program.Lcd());
	}
	
	[Fact]
	public void TheHeroMovesAlongHisPlacesAndStopsAtTheEnds(){
		StartGame();
		// Each pair is a key press and the place 0 to 10 the hero must then be at. At the ends a
		// press toward the end leaves him where he is (Z and Q at 0, Z and D at 10), and UpArrow
		// and DownArrow do nothing at place 3.
		var moves = new[]{(KeyCode.LeftArrow, 4), (KeyCode.Q, 3), (KeyCode.UpArrow, 3), (KeyCode.DownArrow, 3), (KeyCode.Q, 2),
			(KeyCode.Z, 1), (KeyCode.UpArrow, 0), (KeyCode.Z, 0), (KeyCode.Q, 0), (KeyCode.S, 1), (KeyCode.DownArrow, 2),
			(KeyCode.S, 3), (KeyCode.D, 4), (KeyCode.D, 5), (KeyCode.D, 6), (KeyCode.D, 7), (KeyCode.RightArrow, 8),
			(KeyCode.UpArrow, 9), (KeyCode.Z, 10), (KeyCode.Z, 10), (KeyCode.D, 10), (KeyCode.S, 9), (KeyCode.DownArrow, 8),
			(KeyCode.S, 7)};
		foreach(var (key, place) in moves){
			Frame(key);
			Assert.Equal(place, main.heroPos);
		}
		// Sprite numbers are one above the places: place 7 lights hero_base8.
		Assert.Equal("hero_base8", Lit("hero_"));
	}
	
	[Fact]
	public void ShootingPutsABulletUpTheHerosColumnAndHoldsHisPose(){
		StartGame();
		Step();
		Frame(KeyCode.Space);
		// The arrow press right after the shot leaves the hero at place 5, so the arm stays lit
		// next to his base.
		Frame(KeyCode.LeftArrow);
		Assert.Equal("hero_base6 hero_arm6", Lit("hero_"));
		// The bullet's lane number is the hero's place, here 5.
		Assert.Equal("bullet5_1", Lit("bullet"));
		Shoot();
		Assert.Equal("hero_base6", Lit("hero_"));
		Step();
		Assert.Equal("bullet5_2", Lit("bullet"));
	}
	
	[Fact]
	public void FourHitsKillASkeleton(){
		StartGame();
		for(int hit=1; hit<=4; hit++){
			Put(12, 7);
			// The skeleton is set to 4, 3, 2, then 1 life left, so the fourth shot kills it.
			main.squelPos[12].life = 5 - hit;
			// Clearing the clip shows that this particular hit set the attack clip.
			main.audio.clip = null;
			Shoot();
			Step();
			Step();
			Assert.Same(main.clipAttack, main.audio.clip);
			// Four hits add up to 4 * SCORE_HIT_SQUEL + SCORE_KILL_SQUEL.
			Assert.Equal(hit * Main.SCORE_HIT_SQUEL + (hit == 4 ? Main.SCORE_KILL_SQUEL : 0), main.score);
		}
		Assert.Equal(0, main.squelPos[12].state);
	}
	
	[Fact]
	public void SkeletonsAppearOnTheTopRowAndComeDownTowardTheHero(){
		StartGame();
		main.nextStepToSpawn = main.currentStep + 1;
		Step();
		int slot = Array.FindIndex(main.squelPos, squel => squel.state != 0);
		Assert.InRange(slot, 0, 4);
		Assert.Same(main.clipStep, main.audio.clip);
		// The next spawn is planned 4 to 11 steps ahead.
		Assert.InRange(main.nextStepToSpawn - main.currentStep, 4, 11);
		main.nextStepToSpawn = -1;
		for(int i=0; i<9; i++){ Step(); }
		// Sprite numbers are the slot plus one; after nine steps the skeleton shows one row of
		// five lower, so slot 2 lights sprites numbered 8.
		int n = slot + 6;
		Assert.Equal($"squel_skull_{n} squel_armL02_{n} squel_armR02_{n} squel_shoulderL02_{n} squel_shoulderR02_{n}",
			Lit("squel_"));
		main.heroPos = 0;
		Step();
		Step();
		Assert.Contains($"squel_handL01_{n}", Lit("squel_"));
	}
	
	[Fact]
	public void ASkeletonNextToTheHeroTakesALife(){
		StartGame();
		Put(17, 1);
		StringWriter console = new StringWriter();
		// The hit message comes through print, which this engine writes to Console.
		Console.SetOut(console);
		Step();
		Assert.Equal(4, main.heroLife);
		Assert.Contains("HIT !", console.ToString());
		// Lives are listed from life1 to life5, so one lost life leaves only life5 at frame 1.
		Assert.EndsWith("lives 00001", Program.Lcd().Split(" | ")[0]);
	}
	
	[Fact]
	public void TheScoreShowsOnItsDigits(){
		StartGame();
		Put(12, 7);
		Shoot();
		Step();
		Step();
		// The extra frame lets the digit sprites take on the new score before they are read.
		Frame();
		Assert.Contains("score 000005", Program.Lcd());
		// A score of 5 puts frame 5 in column 5 % 4 = 1 of the sheet, an offset of 1 / 4 = 0.25.
		Assert.Equal(0.25f, Text("score0").renderer.material.GetTextureOffset("_MainTex").x);
	}
	
	[Fact]
	public void AfterTheLastLifeAKeyStartsANewGameOnlyFiveSecondsLater(){
		StartGame();
		main.heroLife = 1;
		Put(17, 1);
		Shoot();
		Step();
		Assert.StartsWith("gameover 0 pressanykey 2 score 000005", Program.Lcd());
		// At 4.9 seconds a key must not restart the game; at 5 seconds it must.
		time += 4.9f;
		Frame(KeyCode.None);
		Assert.True(main.gameOver);
		time += 0.1f;
		Frame(KeyCode.None);
		Step();
		Assert.Equal("gameover 1 pressanykey 3 score 000000 lives 00000 | hero_base6", Program.Lcd());
		Assert.All(main.squelPos, squel => Assert.Equal(0, squel.state));
	}
	
	// every cell off the lane holds a skeleton: the shot must leave them all alone
	private string Lane(int heroPos, params int[] slots){
		while(main.heroShooting > 0){ Frame(); }
		main.heroPos = heroPos;
		for(int i=0; i<20; i++){
			main.squelPos[i] = new Main.Squel();
			// Skeletons that act 7 steps from now stay still during the five steps recorded below.
			if(!slots.Contains(i)){ Put(i, 7); }
		}
		Frame(KeyCode.Space);
		string cells = Lit("bullet");
		for(int i=0; i<5; i++){
			Step();
			// Each entry is the bullet cell lit at the shot and after each of the five steps; an
			// empty entry means no bullet is lit.
			cells += "," + Lit("bullet");
		}
		Assert.Equal(0, main.score);
		Assert.All(main.bullets, bullet => Assert.Equal(0, bullet));
		return cells;
	}
	
	[Fact]
	public void BulletsCrossTheirLaneAndAreDroppedAtItsEnd(){
		StartGame();
		Assert.Equal("bullet0_1,bullet0_2,bullet0_3,bullet0_4,bullet0_5,", Lane(0, 5, 6, 7, 8, 9));
		// The column lanes 3 to 7 have four cells, so the fifth entry is already empty; they cross
		// the slots from the bottom row upward.
		Assert.Equal("bullet3_1,bullet3_2,bullet3_3,bullet3_4,,", Lane(3, 15, 10, 5, 0));
		Assert.Equal("bullet8_1,bullet8_2,bullet8_3,bullet8_4,bullet8_5,", Lane(8, 19, 18, 17, 16, 15));
		Assert.Equal("bullet9_1,bullet9_2,bullet9_3,bullet9_4,bullet9_5,", Lane(9, 14, 13, 12, 11, 10));
		Assert.Equal("bullet10_1,bullet10_2,bullet10_3,bullet10_4,bullet10_5,", Lane(10, 9, 8, 7, 6, 5));
	}
	
	[Fact]
	public void SkeletonsWalkTheLongerWayFirstAndHurtOnlyFromNextToTheHero(){
		StartGame();
		main.heroPos = 7;
		Frame();
		Put(6, 7);
		Put(1, 1);   // top row, the cell below taken: stays
		Put(5, 1);   // right is longer but taken: down
		Put(8, 1);   // down is longer: down
		Put(15, 1);  // right is longer: right
		Put(19, 7);
		Put(18, 1);  // right taken, can't go lower: stays, not next to the hero
		Step();
		// Slot 5 went down to 10, slot 8 down to 13, and slot 15 right to 16; slots 1 and 18
		// stayed, and slots 6 and 19 were not due to act yet.
		Assert.Equal(new[]{1, 6, 10, 13, 16, 18, 19}, Enumerable.Range(0, 20).Where(i => main.squelPos[i].state != 0));
		Assert.Equal(5, main.heroLife);
		Put(19, 1);  // next to the hero
		Step();
		Assert.Equal(4, main.heroLife);
	}
	
	[Fact]
	public void EveryTenKillsShortenTheStepUntilANewGame(){
		StartGame();
		for(int kill=0; kill<10; kill++){
			Assert.Equal(0.2f, main.stepDuration);
			Put(17, 7);
			main.squelPos[17].life = 1;
			Shoot();
			Step();
		}
		// The tenth kill multiplies the step duration by stepChangeRatio once.
		Assert.Equal(0.2f * main.stepChangeRatio, main.stepDuration);
		main.heroLife = 0;
		Frame();
		time += 5;
		Frame(KeyCode.None);
		Assert.Equal(0.2f, main.stepDuration);
	}
	
	[Fact]
	public void AnimatedSpriteShowsItsFrameCellOfTheFourByThreeSheet(){
		AnimatedSprite digit = Text("score0");
		foreach(var (frame, u, v) in new[]{(0, 0f, 2 / 3f), (6, 0.5f, 1 / 3f), (11, 0.75f, 0f)}){
			digit.animFrame = frame;
			Frame();
			Vector2 offset = digit.renderer.material.GetTextureOffset("_MainTex");
			Assert.Equal(u, offset.x, 5);
			Assert.Equal(v, offset.y, 5);
		}
		Vector2 scale = digit.renderer.material.GetTextureScale("_MainTex");
		Assert.Equal(0.25f, scale.x, 5);
		Assert.Equal(1 / 3f, scale.y, 5);
	}
	
	private string Pose(int slot, int state){
		foreach(LCSprite sprite in UnityEngine.Object.FindObjectsOfType(typeof(LCSprite))){ sprite.Hide(); }
		(main.squelSprites[slot - 1].GetComponent("Squeleton") as Squeleton).SetState(state);
		return Lit("squel_");
	}
	
	[Fact]
	public void SkeletonPosesBorrowTheArmsOfTheirNeighbours(){
		Frame();
		Assert.Equal("squel_skull_1 squel_armL02_1 squel_armR02_1 squel_shoulderL02_1 squel_shoulderR02_1", Pose(1, 2));
		Assert.Equal("squel_skull_11 squel_shoulderL01_11 squel_shoulderR01_11 squel_shoulderR02_11 squel_handL01_11 "
			+ "squel_handR01_11 squel_armL01_11 squel_armR01_11", Pose(11, 1));
		// Scene gives its own armL01, armR01, armL03 and armR03 only to sprites whose (n - 1) % 5
		// is even; sprite 2 has none, so its pose lights the arms of sprite 1.
		Assert.Equal("squel_armL03_1 squel_armR03_1 squel_skull_2 squel_shoulderL01_2 squel_shoulderR01_2 "
			+ "squel_shoulderR02_2 squel_handL01_2 squel_handR01_2", Pose(2, 1));
		// Sprite 7 has no arms of its own ((7 - 1) % 5 = 1, which is odd), so pose 3 borrows the
		// arms of sprite 8.
		Assert.Equal("squel_skull_7 squel_shoulderL02_7 squel_shoulderL03_7 squel_shoulderR03_7 squel_handL03_7 "
			+ "squel_handR03_7 squel_armL01_8 squel_armR01_8", Pose(7, 3));
		Assert.Equal("", Pose(7, 0));
	}
	
}
