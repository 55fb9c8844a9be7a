/*
 * Draws a stat as a horizontal bar that grows from its local origin, plus a second, flashing
 * segment that shows a pending change. A positive DiffValue appends a green segment after the
 * base. A negative one shortens the base and shows the removed part in pink. A difference within
 * ±0.001 hides the extra segment. The segment's alpha follows a sine whose phase advances with
 * frame time.
 */
using UnityEngine;

public class StatBar : MonoBehaviour {
    public GameObject BaseMesh;
    public GameObject DiffMesh;

    public float Scale = 1.0f;
    public float BaseValue = 1.0f;
    public float DiffValue = 0f;

    /// <summary>
    /// The flash phase, in radians, kept between 0 and 2π.
    /// </summary>
    float								mAnimTime = 0;
    MeshRenderer						mBaseRenderer = null;
    MeshRenderer						mDiffRenderer = null;

    const float							kFlashSpeed = 6f;

    // Use this for initialization
    void Start () {
        mBaseRenderer = BaseMesh.GetComponent<MeshRenderer>();
        mDiffRenderer = DiffMesh.GetComponent<MeshRenderer>();

        mBaseRenderer.material.color = new Color(0.75f, 1f, 0.95f, 1f);

        // Lays out the bars straight away instead of waiting for the next Update call.
        Update();
    }
	
    // Update is called once per frame
    void Update () {
        // With a speed of 6, the flash completes one cycle about every 1.05 seconds, and the loop
        // wraps the phase back below 2π.
        mAnimTime += Time.deltaTime * kFlashSpeed;
        while(mAnimTime > Mathf.PI * 2)
        {
            mAnimTime -= Mathf.PI * 2;
        }

		// Differences within ±0.001 count as zero, which avoids a sliver-thin flashing segment.
		if(DiffValue > 0.001f)
        {
            float newBaseValue = BaseValue * Scale;

            BaseMesh.transform.localScale = new Vector3(newBaseValue, 1f, 1f);
            // Centring the mesh at half its width keeps its left edge at 0, assuming a unit-wide
            // centred mesh: a BaseValue of 0.6 at a Scale of 2 gives a width of 1.2 centred at
            // 0.6.
            BaseMesh.transform.localPosition = new Vector3((newBaseValue) * 0.5f, 0f, 0f);

            float newDiffValue = DiffValue * Scale;

            DiffMesh.gameObject.SetActive(true);

            DiffMesh.transform.localScale = new Vector3(newDiffValue, 1f, 1f);
            // The segment starts where the base ends.
            DiffMesh.transform.localPosition = new Vector3((newBaseValue) + (newDiffValue) * 0.5f, 0f, 0f);

            // The alpha swings between 0.2 and 1.0.
            mDiffRenderer.material.color = new Color(0.4f, 0.98f, 0.69f, 0.6f + Mathf.Sin(mAnimTime) * 0.4f);
        }
        else if(DiffValue < -0.001f)
        {
            // With a BaseValue of 1, a DiffValue of -0.25 and a Scale of 2, the base is 1.5 wide
            // and centred at 0.75, and the diff segment is 0.5 wide and centred at 1.75.
            float newBaseValue = (BaseValue + DiffValue) * Scale;

            BaseMesh.transform.localScale = new Vector3(newBaseValue, 1f, 1f);
            BaseMesh.transform.localPosition = new Vector3((newBaseValue) * 0.5f, 0f, 0f);

            float newDiffValue = -DiffValue * Scale;

            DiffMesh.gameObject.SetActive(true);

            DiffMesh.transform.localScale = new Vector3(newDiffValue, 1f, 1f);
            DiffMesh.transform.localPosition = new Vector3((newBaseValue) + (newDiffValue) * 0.5f, 0f, 0f);

            mDiffRenderer.material.color = new Color(0.98f, 0.4f, 0.8f, 0.6f + Mathf.Sin(mAnimTime) * 0.4f);
        }
        else
        {
            float newBaseValue = BaseValue * Scale;

			BaseMesh.transform.localScale = new Vector3(newBaseValue, 1f, 1f);
			BaseMesh.transform.localPosition = new Vector3((newBaseValue) * 0.5f, 0f, 0f);

            // With no difference, only the base bar is shown.
            DiffMesh.gameObject.SetActive(false);


        }
    }
}
