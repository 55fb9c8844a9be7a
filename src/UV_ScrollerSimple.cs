/*
 * Scrolls the renderer's main texture offset at a constant rate per second, wrapping each offset
 * component back into the range -1 to 1 so the stored values stay small.
 */
using UnityEngine;

public class UV_ScrollerSimple : MonoBehaviour {
	public float UScrollSpeed;
	public float VScrollSpeed;

	private Renderer mRenderer;
	
	public float mUVal;
	public float mVVal;

	void Start () {
		mRenderer = GetComponent<Renderer>();
		mRenderer.material.mainTextureOffset = new Vector2(mUVal, mVVal);
	}
	
	void Update () {
		mUVal += Time.deltaTime * UScrollSpeed;
		mVVal += Time.deltaTime * VScrollSpeed;
		
		while (mUVal>1) mUVal -= 1;
		while (mUVal<-1) mUVal += 1;
		while (mVVal>1) mVVal -= 1;
		while (mVVal<-1) mVVal += 1;
		
		mRenderer.material.mainTextureOffset = new Vector2(mUVal, mVVal);		
	}
	
	public void Reset(){
		// Fetches the renderer again because Reset can run before Start has assigned it.
		mRenderer = GetComponent<Renderer>();	
		mUVal = 0;
		mVVal = 0;
		mRenderer.material.mainTextureOffset = new Vector2(mUVal, mVVal);		
	}
}
