/*
 * Shows one cell of a tiled texture sheet, chosen each frame by animFrame, through the material's
 * texture offset and scale.
 */
using UnityEngine;

public class AnimatedSprite : MonoBehaviour {

	public int animFrame = 0;
	public int uvAnimationTileX = 4; 
	public int uvAnimationTileY = 3; 
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		Vector2 size = new Vector2 (1.0f / uvAnimationTileX, 1.0f / uvAnimationTileY);
		int u = animFrame % uvAnimationTileX;
		int v = animFrame / uvAnimationTileX;
		
		// Frames count from the top-left cell: with 4x3 tiles, frame 5 gives u=1, v=1 and offset
		// (0.25, 0.333).
		Vector2 uvOffset = new Vector2 (u * size.x, 1.0f - size.y - v * size.y);
		
		renderer.material.SetTextureOffset ("_MainTex", uvOffset);
		renderer.material.SetTextureScale ("_MainTex", size);
	}
	
	private void doControls(){
		
	}
}
