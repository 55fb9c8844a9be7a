using UnityEngine;

//Simple class to disable gameObject on Start()
public class HideOnStart : MonoBehaviour
{
	/// <summary>
	/// Start runs once, at first enable; later SetActive(true) keeps it shown.
	/// </summary>
	void Start()
	{
		gameObject.SetActive( false);
	}
}
