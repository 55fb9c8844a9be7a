/*
 * Arranges four quarter sprites of a glow around the parent's origin. Each slice is offset by half
 * the top-right sprite's size in its own direction, so for a 2×2 sprite the slices sit at (±1, ±1)
 * and their inner corners meet at the centre.
 */
using UnityEngine;

public class RegionGlobeGlow : MonoBehaviour {

	public SpriteRenderer TopRightSlice;
	public SpriteRenderer BottomRightSlice;
	public SpriteRenderer TopLeftSlice;
	public SpriteRenderer BottomLeftSlice;

	public void Init(float worldScreenHeight)
	{
		float worldScreenWidth = worldScreenHeight / Screen.height * Screen.width;
		
		float spriteWidth = TopRightSlice.sprite.bounds.size.x;
		float spriteHeight = TopRightSlice.sprite.bounds.size.y;
		
		// The offsets assume all four slices have the top-right slice's size.
		TopRightSlice.transform.localPosition = new Vector3(spriteWidth/2f, spriteHeight/2f, 0f);
		TopLeftSlice.transform.localPosition = new Vector3(-spriteWidth/2f, spriteHeight/2f, 0f);
		
		BottomLeftSlice.transform.localPosition = new Vector3(-spriteWidth/2f, -spriteHeight/2f, 0f);
		BottomRightSlice.transform.localPosition = new Vector3(spriteWidth/2f, -spriteHeight/2f, 0f);


	}
	
}
