/*
 * A segment-style sprite that is never disabled, only tinted: Show sets full opacity, Hide a faint
 * 8% alpha, and visible records which one applies.
 */
using UnityEngine;

public class LCSprite : MonoBehaviour {
	
	public bool visible;
	public static Color inactiveColor = new Color(1f, 1f, 1f, 0.08f);
	public static Color activeColor = new Color(1f, 1f, 1f, 1f);
	
	public int subStep;
	
	// Use this for initialization
	void Start () {
		// Segments start dimmed until shown.
		visible = false;
		renderer.material.color = inactiveColor;
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	public void Hide(){
		renderer.material.color = inactiveColor;
		visible = false;
	}
	
	public void Show(){
		renderer.material.color = activeColor;
		visible = true;
	}
}
