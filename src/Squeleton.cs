/*
 * Lights the segment sprites of one skeleton slot for the pose matching its facing: left, down or
 * right. SetSprites binds the segments by numbered scene names and must run before any pose call.
 * Poses only switch segments on; dimming is done from outside before each redraw, and Hide here
 * changes only state.
 */
using UnityEngine;

public class Squeleton : MonoBehaviour {
	
	public LCSprite head;
	
	public LCSprite handR01;
	public LCSprite shoulderR01;
	public LCSprite armR01;
	
	public LCSprite shoulderL01;
	public LCSprite armL01;
	public LCSprite handL01;
	
	public LCSprite armR02;
	public LCSprite shoulderR02;
	
	public LCSprite armL02;
	public LCSprite shoulderL02;
	
	public LCSprite handR03;
	public LCSprite armR03;
	public LCSprite shoulderR03;
	
	public LCSprite shoulderL03;
	public LCSprite armL03;
	public LCSprite handL03;
	
	/// <summary>
	/// 0 hidden, 1 left, 2 down, 3 right, matching the grid slot states.
	/// </summary>
	public int state = 0;
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	public void SetSprites(int number){
		// True when the row parity, row (number-1)/5, equals the number's parity: true for 2, 4,
		// 7, 9, 12, false for 1, 3, 6, 8.
		bool odd = !((((number-1) / 5) % 2 == 1) ^ (number % 2 == 1));
		
		head = GameObject.Find("squel_skull_" + number).GetComponent("LCSprite") as LCSprite;
		
		armL02 = GameObject.Find("squel_armL02_" + number).GetComponent("LCSprite") as LCSprite;
		armR02 = GameObject.Find("squel_armR02_" + number).GetComponent("LCSprite") as LCSprite;
		
		shoulderL01 = GameObject.Find("squel_shoulderL01_" + number).GetComponent("LCSprite") as LCSprite;
		shoulderR01 = GameObject.Find("squel_shoulderR01_" + number).GetComponent("LCSprite") as LCSprite;
		
		shoulderL02 = GameObject.Find("squel_shoulderL02_" + number).GetComponent("LCSprite") as LCSprite;
		shoulderR02 = GameObject.Find("squel_shoulderR02_" + number).GetComponent("LCSprite") as LCSprite;
		
		shoulderL03 = GameObject.Find("squel_shoulderL03_" + number).GetComponent("LCSprite") as LCSprite;
		shoulderR03 = GameObject.Find("squel_shoulderR03_" + number).GetComponent("LCSprite") as LCSprite;
		
		handL01 = GameObject.Find("squel_handL01_" + number).GetComponent("LCSprite") as LCSprite;
		handR01 = GameObject.Find("squel_handR01_" + number).GetComponent("LCSprite") as LCSprite;
		
		handL03 = GameObject.Find("squel_handL03_" + number).GetComponent("LCSprite") as LCSprite;
		handR03 = GameObject.Find("squel_handR03_" + number).GetComponent("LCSprite") as LCSprite;
	
		
		// These slots borrow arm sprites from neighbours: slot 2 uses slot 1's arm03 objects as
		// its arm01 and slot 3's arm01 objects as its arm03, so adjacent skeletons share those
		// segments.
		if(odd){
			armL01 = GameObject.Find("squel_armL03_" + (number-1)).GetComponent("LCSprite") as LCSprite;
			armR01 = GameObject.Find("squel_armR03_" + (number-1)).GetComponent("LCSprite") as LCSprite;
			
			armL03 = GameObject.Find("squel_armL01_" + (number+1)).GetComponent("LCSprite") as LCSprite;
			armR03 = GameObject.Find("squel_armR01_" + (number+1)).GetComponent("LCSprite") as LCSprite;
		}else{
			armL01 = GameObject.Find("squel_armL01_" + number).GetComponent("LCSprite") as LCSprite;
			armR01 = GameObject.Find("squel_armR01_" + number).GetComponent("LCSprite") as LCSprite;
			
			armL03 = GameObject.Find("squel_armL03_" + number).GetComponent("LCSprite") as LCSprite;
			armR03 = GameObject.Find("squel_armR03_" + number).GetComponent("LCSprite") as LCSprite;
		}
	}
	
	/// <summary>
	/// Any value other than 1-3 hides; each pose method also sets state itself.
	/// </summary>
	public void SetState(int pState){
		switch(pState){
			case 1:
				state = pState;
				Left();
				break;
			case 2:
				state = pState;
				Down();
				break;
			case 3:
				state = pState;
				Right();
				break;
			case 0:
			default:
				state = 0;
				Hide();
				break;
		}
	}
	
	/// <summary>
	/// The left pose also lights the down pose's right shoulder, shoulderR02; Right mirrors this
	/// with shoulderL02.
	/// </summary>
	public void Left(){
		state = 1;
		head.Show();
		armR01.Show();
		armL01.Show();
		handL01.Show();
		handR01.Show();
		shoulderL01.Show();
		shoulderR01.Show();
		shoulderR02.Show();
	}
	
	public void Down(){
		state = 2;
		head.Show();
		armR02.Show();
		armL02.Show();
		shoulderL02.Show();
		shoulderR02.Show();
	}
	
	public void Right(){
		state = 3;
		head.Show();
		armR03.Show();
		armL03.Show();
		handL03.Show();
		handR03.Show();
		shoulderL02.Show();
		shoulderL03.Show();
		shoulderR03.Show();
	}
	
	/// <summary>
	/// Sets state only; no segment is dimmed here.
	/// </summary>
	public void Hide(){
		state = 0;
	}
	
}
