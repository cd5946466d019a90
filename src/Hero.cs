/*
 * Drives one hero position's body and gun-arm sprites, which SetSprites finds by numbered name and
 * must bind before Shoot, Hide or Show are called.
 */
using UnityEngine;

public class Hero : MonoBehaviour {
	
	public LCSprite body;
	public LCSprite armGun;
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	public void SetSprites(int number){
		body = GameObject.Find("hero_base" + number).GetComponent("LCSprite") as LCSprite;
		armGun = GameObject.Find("hero_arm" + number).GetComponent("LCSprite") as LCSprite;
	}
	
	public void Shoot(){
		body.Show();
		armGun.Show();
	}
	
	public void Hide(){
		body.Hide();
		armGun.Hide();
	}
	
	/// <summary>
	/// Idle pose: body lit, arm dimmed.
	/// </summary>
	public void Show(){
		body.Show();
		armGun.Hide();
	}
	
}
