/*
 * Runs the game on a step clock: each time stepDuration elapses, Update advances bullets, clears
 * and redraws skeletons, moves them and may spawn one, while hero input is read every frame.
 * Skeletons live in squelPos, a 4-row by 5-column grid indexed row*5+column, and shots in bullets,
 * 50 cells laid out as lanes that Shoot, UpdateBullets and InitBulletsSprites decode the same way.
 * The hero's 11 path positions round the grid's edges become grid coordinates heroX and heroY for
 * chasing and hit tests. Start must allocate the arrays before ResetGame or Update run.
 */
using UnityEngine;

public partial class Main : MonoBehaviour {
	
	public float stepDuration;
	public float lastStepTime;
	
	public string		debugNum = "0";
	public string		debugState = "HIDE";
	
	public bool firstGame = true;
	
	/// <summary>
	/// Path index 0 to 10: 0-2 run down the left side (rows 1 to 3), 3-7 along the bottom (columns
	/// 0 to 4), 8-10 up the right side (rows 3 to 1).
	/// </summary>
	public int			heroPos = 5;
	public int			heroLife = 5;
	public int			numHeroSprites = 11;
	
	public int			score;
	private int			kills;
	/// <summary>
	/// A skeleton starts with 4 life, so killing one earns 4 x 5 + 20 = 40 points.
	/// </summary>
	public const int 	SCORE_HIT_SQUEL = 5;
	public const int 	SCORE_KILL_SQUEL = 20;
	
	public int			currentStep;
	
	public int			numSquelSprites = 20;
	public int			squelId;
	public int			squelState;
	
	public bool			gameOver;
	public float		gameOverTime;
		
	/// <summary>
	/// One grid slot: state 0 means empty, 1, 2 or 3 mean facing left, down or right; life is hits
	/// remaining, startStep the spawn step that sets its action rhythm, and hasMoved marks a slot
	/// filled during the current step.
	/// </summary>
	public struct Squel{
		public int life;
		public int state;
		public int startStep;
		public bool hasMoved;
	}
	
	public Squel[]		squelPos;
	
	public float		heroShooting;
	
	/// <summary>
	/// Cells 0-14 are three lanes of 5 entered at heroPos*5, cells 15-34 five column shots of 4
	/// cells, cells 35-49 three lanes of 5 from the right side.
	/// </summary>
	public int[]		bullets; //0=bullet is not there, 1=bullet is there
	public int			numBulletSprites;
	public LCSprite[]	bulletsSprites;
	
	private int			heroX;
	private int			heroY;
	
	public GameObject[] heroSprites;
	public GameObject[] squelSprites;
	
	public AudioClip clipAttack;
	public AudioClip clipStep;
	
	public AudioSource sndAttack;
	public AudioSource sndStep;
	
	/// <summary>
	/// Applied to stepDuration on every tenth kill: 0.2 becomes 0.19, then 0.1805.
	/// </summary>
	public float stepChangeRatio = 0.95f;
	
	// Use this for initialization
	void Start () {
		lastStepTime = Time.time;
		stepDuration = 0.2f;
		currentStep = 0;
		
		CreateMaterialsForLCSprites();
		
		// Hero and skeleton objects get 1-based numbers because SetSprites finds scene objects by
		// name suffix.
		heroSprites = new GameObject[numHeroSprites];
		for(int i=0; i<numHeroSprites; i++){
			heroSprites[i] = new GameObject();
			heroSprites[i].transform.parent = transform.parent;
			Hero hero = heroSprites[i].AddComponent("Hero") as Hero;
			hero.SetSprites(i+1);
		}// end for
		
		squelPos = new Squel[numSquelSprites];
		squelSprites = new GameObject[numSquelSprites];
		for(int i=0; i<numSquelSprites; i++){
			squelSprites[i] = new GameObject();
			squelSprites[i].transform.parent = transform.parent;
			Squeleton squel = squelSprites[i].AddComponent("Squeleton") as Squeleton;
			squel.SetSprites(i+1);
			
			squelPos[i] = new Squel();
		}
		
		numBulletSprites = 50;
		bullets = new int[numBulletSprites];
		bulletsSprites =  new LCSprite[numBulletSprites];
		InitBulletsSprites();
		
		// A skeleton acts once every updateSteps steps, counted from its startStep.
		updateSteps = 8;
		// Begins in the game-over state so the first key press starts play; gameOverTime is still
		// 0, so no wait applies.
		gameOver = true;
		firstGame = true;
		
		ResetGame();
		
	}// end start
	
	// Update is called once per frame
	void Update () {
		
		if(gameOver){
		
			if(gameOverTime < Time.time){
				// press any Key
				if(Input.anyKeyDown){
					ResetGame();
					gameOver = false;
					firstGame = false;
				}
			}
		
		}else{		
			bool newStep = false;
			
			// At most one step is taken per frame, however much time has passed.
			if((Time.time - lastStepTime) > stepDuration){
				lastStepTime = Time.time;
				currentStep++;
				
				newStep = true;
			}
			
			// Bullets move before skeletons, so a shot meets a skeleton in the slot it holds
			// before it moves away.
			if(newStep){
				//first move the bullets
				UpdateBullets();
				
				ResetSquels();
				UpdateSquels();
				
				// currentStep grows by one per step, so this equality is met once per scheduled
				// spawn.
				if(currentStep == nextStepToSpawn){
					AddNewSquel();
					SetNextStepToSpawn();
				}
			}
			
			// Movement and firing are ignored while the shot cooldown runs.
			if(heroShooting == 0){
				if(Input.GetKeyDown(KeyCode.DownArrow) || Input.GetKeyDown(KeyCode.S)){
					// Down moves toward the bottom row: on the left side heroPos rises toward 3,
					// on the right side it falls toward 7; on the bottom row nothing happens.
					if(heroPos < 3){heroPos++;} else
					if(heroPos > 7){heroPos--;}
				}
				// Up moves away from the bottom row, stopping at 0 and 10.
				if(Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.Z)){
					if(heroPos < 3 && heroPos >0){heroPos--;}else
					if(heroPos > 7 && heroPos < 10){heroPos++;}
				}
				if(Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.Q)){
					if(heroPos > 0){heroPos--;}
				}
				if(Input.GetKeyDown(KeyCode.RightArrow) || Input.GetKeyDown(KeyCode.D)){
					if(heroPos < 10){heroPos++;}
				}
				if(Input.GetKeyDown(KeyCode.Space)){
					Shoot();
				}
			}else{
				// Subtracts the time elapsed since the last step, then clamps at 0 so input
				// reopens.
				heroShooting -= Time.time - lastStepTime;
				if(heroShooting < 0){heroShooting = 0;}
			}
			
			// Only the hero at heroPos is drawn, with the gun arm lit while shooting.
			for(int i=0; i<numHeroSprites; i++){
				Hero heroS = heroSprites[i].GetComponent("Hero") as Hero;
				
				if(i == heroPos){
					if(heroShooting > 0){
						heroS.Shoot();
					}else{
						heroS.Show();
					}
				}else{
					heroS.Hide();
				}
				
			}//end for
			
			// Places the hero just outside the grid: heroPos 0 gives (-1, 1), 5 gives (2, 4), 10
			// gives (5, 1).
			heroX = Mathf.Min(Mathf.Max(-1, heroPos - 3), 5);
			if(heroPos < 3){
				heroY = heroPos + 1;
			}else if(heroPos > 7){
				heroY = 11 - heroPos;
			}else{
				heroY = 4;
			}
			
			// Facing is recomputed every frame from the hero position and drawn by UpdateSquels on
			// the next step.
			SetSquelOrientation();
			
			UpdateScore();
			UpdateLife();
			
			for(int i=numBulletSprites-1; i>=0; i--){
				if(bullets[i] == 0){
					bulletsSprites[i].Hide();
				}else{
					bulletsSprites[i].Show();
				}
			}
			
			// gameOverTime holds off the restart key for 5 seconds.
			if(heroLife <= 0){
				//wait 5s then end of game
				gameOverTime = Time.time + 5;
				gameOver = true;
			}
		}
		
		UpdateTexts();
		
	}//end Update
	
	/// <summary>
	/// Dims every skeleton segment and clears hasMoved; UpdateSquels then relights only occupied
	/// slots, so this must run first.
	/// </summary>
	private void ResetSquels(){
		GameObject[] squels = GameObject.FindGameObjectsWithTag("LCSquelSprite");
		foreach(GameObject childSprite in squels){
			LCSprite spriteScript = childSprite.GetComponent("LCSprite") as LCSprite;
			spriteScript.Hide();
		}
		
		for(int i=0; i<numSquelSprites; i++){
			squelPos[i].hasMoved = false;
		}
	}
	
	/// <summary>
	/// Spawns only in the top row, slots 0-4. With free slots {1, 3}, idxFreePos is 2 and
	/// Random.value 0.7 picks freePos[1] = 3; a full row spawns nothing this time.
	/// </summary>
	private void AddNewSquel(){
		
		//find available pos
		
		int[] freePos = new int[5];
		int idxFreePos = 0;
		for (int i=0; i<5; i++){
			if(squelPos[i].state == 0){
				freePos[idxFreePos] = i;
				idxFreePos++;
			}
		}
		if(idxFreePos == 0){
			return;
		}
		int idFree = freePos[(int)(Random.value * idxFreePos)];
		
		// Top-row skeletons face down; life 4 means four hits to kill.
		squelPos[idFree].state = 2;
		squelPos[idFree].life = 4;
		squelPos[idFree].startStep = currentStep;
		
		PlaySndStep();
	}
	
	public int nextStepToSpawn;
	public int updateSteps;
	/// <summary>
	/// Slots marked hasMoved are skipped, so a skeleton that moved into a later slot is not
	/// processed twice in one step.
	/// </summary>
	private void UpdateSquels(){
		
		for (int i=0; i<numSquelSprites; i++){
			if(squelPos[i].state == 0 || squelPos[i].hasMoved){
				continue;
			}
			
			// Zero whenever the gap is a multiple of updateSteps, whatever its sign: with
			// startStep 12 and updateSteps 8 it acts at steps 20, 28 and so on, since spawning
			// happens after this call on step 12.
			if((squelPos[i].startStep - currentStep) % updateSteps == 0){
				SquelAction(i);
			}
			
			// state is read after SquelAction; if the skeleton moved, its old slot reads 0 and its
			// new slot is skipped, so it stays dimmed until the next step.
			Squeleton squel = squelSprites[i].GetComponent("Squeleton") as Squeleton;
			switch(squelPos[i].state){
			case 3://right
				squel.Right();
				break;
				
			case 2://down
				squel.Down();
				break;
			
			case 1://left
				squel.Left();
				break;
				
			case 0://hide
			default:
				break;
			}
		}
	}
	
	private void SetNextStepToSpawn(){
		// For Random.value below 1 this adds 0 to 7, giving a gap of 4 to 11 steps; 0.5 gives 4 +
		// 4 = 8.
		nextStepToSpawn = currentStep + (int)(Random.value * 8) + 4;
	}
	
	/// <summary>
	/// Row 0 skeletons can only step down into the free slot below. Others take one greedy step
	/// toward (heroX, heroY), trying the axis with the larger distance first and the other second,
	/// never re-entering row 0 or passing row 3. The hit test runs afterwards whether or not it
	/// moved.
	/// </summary>
	private void SquelAction(int idxSquel){
		int x = idxSquel % 5;
		int y = idxSquel / 5;
		
		if(y == 0){
			//only down
			if(squelPos[x +5].state == 0){
				moveSquel(idxSquel, x+5);
			}
		}else{
			//choose to more forward
			int diffX = heroX - x;
			int diffY = heroY - y;
			
			// Setting tries to 0 after a move ends the loop.
			for(int tries = 2; tries>0; tries--){
				if(tries == 2){
					// Ties go to the Y axis: a skeleton at slot 7, (2, 1), with the hero at (2, 4)
					// moves down to slot 12.
					if(Mathf.Abs(diffX) > Mathf.Abs(diffY)){//first move along X axis
						if(diffX < 0 && x > 0 && IsSquelSlotFree(idxSquel-1)){
							moveSquel(idxSquel, idxSquel-1);
							tries=0;
						}else if(diffX > 0 && x < 4 && IsSquelSlotFree(idxSquel+1)){
							moveSquel(idxSquel, idxSquel+1);
							tries=0;
						}
					}else{//first move along Y axis
						if(diffY > 0 && y < 3 && IsSquelSlotFree(idxSquel+5)){
							moveSquel(idxSquel, idxSquel+5);
							tries=0;
						}else if(diffY < 0 && y > 1 && IsSquelSlotFree(idxSquel-5)){
							moveSquel(idxSquel, idxSquel-5);
							tries=0;
						}
					}
				}else{
					//tries=1
					if(Mathf.Abs(diffX) > Mathf.Abs(diffY)){//then move along X axis
						if(diffY > 0 && y < 3 && IsSquelSlotFree(idxSquel+5)){
							moveSquel(idxSquel, idxSquel+5);
							tries=0;
						}else if(diffY < 0 && y > 1 && IsSquelSlotFree(idxSquel-5)){
							moveSquel(idxSquel, idxSquel-5);
							tries=0;
						}
					}else{//then move along Y axis
						if(diffX < 0 && x > 0 && IsSquelSlotFree(idxSquel-1)){
							moveSquel(idxSquel, idxSquel-1);
							tries=0;
						}else if(diffX > 0 && x < 4 && IsSquelSlotFree(idxSquel+1)){
							moveSquel(idxSquel, idxSquel+1);
							tries=0;
						}
					}
				}
				
			}
	
		}
		
		// is the hero reach ?
		if(CanHitHero(idxSquel)){
			print("HIT !");
			heroLife--;
		}
		
	}//end SquelAction
	
	/// <summary>
	/// Fires only if the entry cell of the hero's lane is empty, then blocks input for two steps'
	/// worth of time.
	/// </summary>
	private void Shoot(){
		int newIdBullet = -1;
		bool addBullet = false;
		
		switch(heroPos){
			
			case 3:
			case 4:
			case 5:
			case 6:
			case 7:
				// heroPos 5 starts at cell 15 + 2*4 = 23; heroPos 9 at 35 + 5 = 40; heroPos 1 at
				// 5.
				newIdBullet = 15 + (heroPos - 3) * 4;
				if(bullets[newIdBullet] == 0){
					addBullet = true;
				}
				break;
				
			case 8:
			case 9:
			case 10:
				newIdBullet = 35 + (heroPos - 8) * 5;
				if(bullets[newIdBullet] == 0){
					addBullet = true;
				}
				break;
				
			case 0:
			case 1:
			case 2:
				newIdBullet = heroPos * 5;
				if(bullets[newIdBullet] == 0){
					addBullet = true;
				}
				break;
			
		}//end switch
		
		if(addBullet){
			bullets[newIdBullet] = 1;
			heroShooting = stepDuration * 2; 
		}
		
	}//end Shoot
	
	//used to know which LCSprite is visible or not
	private void UpdateBullets(){
		// Walking from high to low index means a bullet advanced to i+1 is not advanced again in
		// the same pass.
		for(int i=numBulletSprites-1; i>=0; i--){
			if(bullets[i] == 0){
				continue;
			}
			
			// bullet stops when it hits squel or goes to the column with no more squel
			
			
			if(i < 15){
				//colone with three bullets only(bullet0,5,10)
				if(squelPos[i+5].state > 0){
					HitSquel(i+5);
					bullets[i] = 0;
				}else{
					bullets[i] = 0;
					if(i%5 != 4){
						bullets[i+1] = 1;
					}else{
						//delete bullet
					}
				}
				
			}else if(i >= 35){
				
				int corrState;
				// These lanes run right to left: cells 35-39 cover slots 19 down to 15 (row 3),
				// 40-44 row 2, 45-49 row 1.
				if(i < 40){
					corrState = 19 - (i-35);
				}else if(i < 45){
					corrState = 14 - (i-40);
				}else{
					corrState = 9 - (i-45);
				}
				
				if(squelPos[corrState].state > 0){
					HitSquel(corrState);
					bullets[i] = 0;
				}else{
					bullets[i] = 0;
					if(i%5 != 4){
						bullets[i+1] = 1;
					}
				}
				
				
			}else{
				//bullet is fired at a diagonal
				int posX = (i-15) / 4;
				int tempY = ((i - 15) % 4) * 5;
				int corrState = 15 + posX - tempY;
				
				//hit squel ?
				if(squelPos[corrState].state > 0){
					HitSquel(corrState);
					bullets[i] = 0;
				}else{
					//end of diagonal?
					bullets[i] = 0;
					// After the fourth cell, in row 0, the bullet is dropped.
					if((i-15) % 4 != 3){
						bullets[i+1] = 1;
					}else{
						//delete bullet
					}
				}
				
			}
			
		}//end for
	}//end UpdateBullets
	
	private bool IsSquelSlotFree(int slot){
		return squelPos[slot].state == 0;
	}
	
	/// <summary>
	/// Copies the slot to slotTo and clears slotFrom; flagging the destination hasMoved keeps the
	/// current step from acting on it again.
	/// </summary>
	private void moveSquel(int slotFrom, int slotTo){
		squelPos[slotTo].state = squelPos[slotFrom].state;
		squelPos[slotTo].life = squelPos[slotFrom].life;
		squelPos[slotTo].startStep = squelPos[slotFrom].startStep;
		squelPos[slotTo].hasMoved = true;
		
		squelPos[slotFrom].state = 0;
		squelPos[slotFrom].life = 0;
		squelPos[slotFrom].startStep = 0;
		squelPos[slotFrom].hasMoved = false;
		
		PlaySndStep();
	}
	
	private void debugSquels(){
		string op = string.Empty;
		for(int j=0; j<numSquelSprites; j++){
			if(j != 0 && j%5==0){
				op += "\n";
			}
			op += squelPos[j].state + " ";
			
		}
		
		print(op);
	}
	
	/// <summary>
	/// Top-row skeletons face down; others face left when the hero is on the left side (heroX -1),
	/// right on the right side (heroX 5), otherwise down.
	/// </summary>
	private void SetSquelOrientation(){
		for(int i=0; i<numSquelSprites; i++){
			if(squelPos[i].state == 0){
				continue;
			}
			
			// the ones on first line always go down
			if(i < 5){
				squelPos[i].state = 2;
				continue;
			}
			
			//other orientation
			if(heroX == -1){
				// always go left
				squelPos[i].state = 1;
			}else if(heroX > 4){
				// always go right
				squelPos[i].state = 3;
			}else{
				// always look where we go
				squelPos[i].state = 2;
			}
		}
	}
	
	/// <summary>
	/// True when slot i is orthogonally next to the hero's cell: hero at (-1, 2) is reached from
	/// slot 10, hero at (2, 4) from slot 17.
	/// </summary>
	private bool CanHitHero(int i){
		// reaching this step that is already modified because it moved means
		// the squel can't have hitten the hero so far
		if(squelPos[i].hasMoved){return false;}
		
		int x = i % 5;
		int y = i / 5;
		if(Mathf.Abs(x - heroX) == 1 && y - heroY == 0){
			return true;
		}
		if(Mathf.Abs(y - heroY) == 1 && x == heroX){
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Splits score into six decimal digits for sprites score5 down to score0: 1234 gives 0, 0, 1,
	/// 2, 3, 4.
	/// </summary>
	private void UpdateScore(){
		int tempScore = score;
		
		for(int i=5; i>=0; i--){
			//find the digit
			int placeValue = (int)(Mathf.Pow(10, i));
			int digit = tempScore / placeValue;
			
			
			AnimatedSprite digitSprite = GameObject.Find("score" + i).GetComponent("AnimatedSprite") as AnimatedSprite;
			digitSprite.animFrame = digit;
			
			tempScore -= placeValue * digit;
		}
	}
	
	/// <summary>
	/// life1 to life5 show frame 0 while heroLife is at least their number, else frame 1.
	/// </summary>
	private void UpdateLife(){
		for(int i=5; i>0; i--){
			AnimatedSprite lifeSprite = GameObject.Find("life" + i).GetComponent("AnimatedSprite") as AnimatedSprite;
			if(heroLife >= i){
				lifeSprite.animFrame = 0;
			}else{
				lifeSprite.animFrame = 1;
			}
		}
	}
	
	/// <summary>
	/// Each hit scores 5; the hit that brings life to 0 also kills.
	/// </summary>
	private void HitSquel(int i){
		PlaySndAttack();
		
		squelPos[i].life--;
		
		score += SCORE_HIT_SQUEL;
		
		if(squelPos[i].life == 0){
			KillSquel(i);
		}
	}
	
	/// <summary>
	/// pressanykey shows frame 2 while game over and 3 in play; gameover shows 1 before the first
	/// game and during play, 0 after a lost game.
	/// </summary>
	private void UpdateTexts(){
		if(gameOver){
			AnimatedSprite textSprite = GameObject.Find("pressanykey").GetComponent("AnimatedSprite") as AnimatedSprite;
			textSprite.animFrame = 2;
			
			if(firstGame){
				textSprite = GameObject.Find("gameover").GetComponent("AnimatedSprite") as AnimatedSprite;
				textSprite.animFrame = 1;
			}else{
				textSprite = GameObject.Find("gameover").GetComponent("AnimatedSprite") as AnimatedSprite;
				textSprite.animFrame = 0;
			}
				
		}else{
			AnimatedSprite textSprite = GameObject.Find("gameover").GetComponent("AnimatedSprite") as AnimatedSprite;
			textSprite.animFrame = 1;
			
			textSprite = GameObject.Find("pressanykey").GetComponent("AnimatedSprite") as AnimatedSprite;
			textSprite.animFrame = 3;
		}
		
	}
	
	/// <summary>
	/// Clears the grid and bullets and restores the step clock, speed, hero and score; squelPos and
	/// bullets must already be allocated by Start.
	/// </summary>
	public void ResetGame(){
		//reset squels
		for (int i=0; i<numSquelSprites; i++){
			squelPos[i].state = 0;
			squelPos[i].life = 0;
			squelPos[i].startStep = 0;
			squelPos[i].hasMoved = false;
		}
		
		//reset bullets
		for(int i=0; i<numBulletSprites; i++){
			bullets[i] = 0;
		}
		
		lastStepTime = Time.time;
		stepDuration = 0.2f;
		currentStep = 0;
		// Needs currentStep already zeroed so the first spawn comes 4 to 11 steps in.
		SetNextStepToSpawn();
		
		heroPos = 5;
		heroLife = 5;
		score = 0;
		kills = 0;
	}
	
	
	/// <summary>
	/// Builds scene names in the same lane numbering Shoot uses: cell 7 is bullet1_3, cell 23
	/// bullet5_1, cell 41 bullet9_2.
	/// </summary>
	private void InitBulletsSprites(){
		for(int i=0; i<numBulletSprites; i++){
			string bulletName;
			if(i < 15){
				bulletName = "bullet" + (i/5) + "_" + ((i%5) + 1);
			}else if(i < 35){
				bulletName = "bullet" + (3 + (i-15)/4) + "_" + (((i-15)%4) + 1);
			}else{
				bulletName = "bullet" + (8 + ((i-35)/5)) + "_" + (((i-35)%5) + 1);
			}
			bulletsSprites[i] = GameObject.Find(bulletName).GetComponent("LCSprite") as LCSprite;
		}
	}
	
	/// <summary>
	/// life is already 0 from HitSquel; clearing state frees the slot for spawning and movement.
	/// </summary>
	private void KillSquel(int id){
		
		squelPos[id].state = 0;
		squelPos[id].startStep = 0;
		squelPos[id].hasMoved = false;
		
		//add score
		score += SCORE_KILL_SQUEL;
		
		//each 10 killed change max speed
		kills++;
		// Every tenth kill shortens the step, speeding up everything timed by it.
		if(kills % 10 == 0){
			stepDuration *= stepChangeRatio;
		}
			
	}
	
	/// <summary>
	/// Both sounds share this object's AudioSource, so starting one cuts off the other.
	/// </summary>
	private void PlaySndStep(){
		audio.clip = clipStep;
		audio.Play();
		print("play sound step");
	}
	private void PlaySndAttack(){
		audio.clip = clipAttack;
		audio.Play();
	}
	
}//end class Main
