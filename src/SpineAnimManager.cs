/*
 * Pools Spine animation objects by Resources path and hands them out through a lazily created
 * shared instance. Initialize must run first because it creates the parent object and pool
 * dictionary. GetSpineAnim reuses a pooled instance or instantiates the prefab, and
 * ReturnSpineAnim deactivates it back into its pool.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpineAnimManager
{
	private static SpineAnimManager s_Instance;
	/// <summary>
	/// Each list holds inactive instances that were returned under that key.
	/// </summary>
	private Dictionary<string, List<SpineAnim>> mSpineAnims;
	private GameObject mParentObject;

	public SpineAnimManager()
	{
	}

	public static SpineAnimManager Instance
	{
		get
		{
			if(s_Instance == null)
			{
				s_Instance = new SpineAnimManager();
			}
			return s_Instance;
		}
	}

	public bool Initialize()
	{
		mParentObject = new GameObject("SpineAnims");
		mSpineAnims = new Dictionary<string, List<SpineAnim>>();
		return true;
	}

	public SpineAnim GetSpineAnim(string name)
	{
		if(!string.IsNullOrEmpty(name))
		{
			if(!mSpineAnims.ContainsKey(name))
			{
				mSpineAnims.Add(name, new List<SpineAnim>());
			}

			List<SpineAnim> spineAnims = mSpineAnims[name];

			if(spineAnims.Count > 0)
			{
				// Reuses the first pooled instance, reactivating and resetting it before handing
				// it out.
				SpineAnim spineAnim = spineAnims[0];
				spineAnims.Remove(spineAnim);
				spineAnim.GameObj.SetActive(true);
				spineAnim.Reset();
				return spineAnim;
			}
			else
			{
				// An empty pool loads the prefab, and a missing prefab or empty name returns null.
				GameObject originalGO = Resources.Load<GameObject>(name);

				if(originalGO != null)
				{
					GameObject go = GameObject.Instantiate(originalGO);
					// Drops the "(Clone)" suffix that Instantiate appends and names it after its pool key.
					go.name = name;
					SpineAnim spineAnim = new SpineAnim(go);
					spineAnim.ParentToObject(mParentObject.transform);
					return spineAnim;
				}
			}
		}
		return null;
	}

	public void ReturnSpineAnim(SpineAnim anim)
	{
		anim.GameObj.SetActive(false);
		anim.ParentToObject(mParentObject.transform);
		// The indexer throws KeyNotFoundException if anim.Name was never used as a key in
		// GetSpineAnim.
		List<SpineAnim> spineAnims = mSpineAnims[anim.Name];
		spineAnims.Add(anim);
	}
}
