using UnityEngine;

public partial class Main : MonoBehaviour {
	
	// the LCD segments share the material of their image: give each its own copy,
	// so that lighting one segment doesn't light them all
	private void CreateMaterialsForLCSprites(){
		foreach(LCSprite sprite in FindObjectsOfType(typeof(LCSprite))){
			// The copy starts with the shared material's color and texture settings.
			sprite.renderer.material = new Material(sprite.renderer.material);
		}
	}
	
}
