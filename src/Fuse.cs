/*
 * Keeps every child hidden until delay seconds after the object is enabled, then shows them all; a
 * delay of zero or less shows them at once.
 */
using UnityEngine;

public class Fuse : MonoBehaviour {
    public float delay;

    private float timer;

    private void OnEnable() {
        Reset();
    }

    public void Reset(){
        timer = 0f;
        for (var i = 0; i < transform.childCount; ++i){
            transform.GetChild(i).gameObject.SetActive(delay <= 0f);
        }
    }
	
	// Update is called once per frame
	void Update () {
        if (timer < delay){
            timer += Time.deltaTime;

            if (timer >= delay){
                for (var i = 0; i < transform.childCount; ++i){
                    transform.GetChild(i).gameObject.SetActive(true);
                }
            }
        }
	}
}
