/*
 * Ends the minigame once all three HitTimer circles report done. The isDone flag makes sure
 * FireDone fires only once, and the score is always 1.
 */
using UnityEngine;

public class TimingCircles : Minigame {

	private bool isDone = false;
	void Start () {

	}
	[SerializeField]
	public HitTimer Circle1;
	[SerializeField]
	public HitTimer Circle2;
	[SerializeField]
	public HitTimer Circle3;
	// Update is called once per frame
	void Update () {
		if(!isDone) {
			if(Circle1.IsDone() && Circle2.IsDone() && Circle3.IsDone()) {
				isDone = true;
				FireDone();
			}
		}
	}

	public override float GetScore() {
		return 1;
	}
}
