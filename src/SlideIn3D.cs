/*
 * Slides the object's local position from fromPosition to toPosition after a delay, easing with a
 * power curve, and replays from the start each time the object is enabled.
 */
using UnityEngine;

public class SlideIn3D : MonoBehaviour
{
    public float delay = 0;
    public Vector3 fromPosition = new Vector3(0, 0, 0);
    public Vector3 toPosition = new Vector3(0, 0, 0);
    public float time = 0.5f;
    public float easing = 2;

    private float counter;

    // Use this for initialization
    void Start()
    {
        ApplyCounter();
    }

    private void OnEnable()
    {
        counter = 0;
        ApplyCounter();
    }

    private void ApplyCounter()
    {
        // Example: delay 0.5, time 0.5, counter 0.75 gives 0.5, then 0.25 after easing 2.
        float val = (counter - delay) / time;
        val = Mathf.Clamp01(val);

        val = Mathf.Pow(val, easing);

        gameObject.transform.localPosition = Vector3.Lerp(fromPosition, toPosition, val);

    }

    // Update is called once per frame
    void Update()
    {
        // Stops advancing once delay plus time has elapsed, leaving the object at toPosition.
        if (counter < delay + time)
        {
            counter += Time.deltaTime;
            ApplyCounter();
        }
    }
}
