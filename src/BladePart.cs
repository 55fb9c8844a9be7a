/*
 * Holds one blade part's stats, its skins and the geometry currently shown for it. The six stat
 * fields become scaled amounts through a multiplier that SetLevel takes from the player's level
 * bonus. Skins are the BladeVariant components on the same GameObject, which Initialize gathers
 * once (Start calls it). SetVariant then swaps the effect list, loads geometry from the Resources
 * folder that matches the subclass, and applies the skin's materials or colours, building a tampo
 * dome for premium and ultimate layer skins. GetBladePartId turns the object name, current variant
 * and subclass into a BladePartId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/*
*  This is a base class for the blade parts that make up a blade.
*  
*  It holds:
*     - attribute values of the part
*     - the variants (skins) of the part
*     - the loaded geometry of the part
*/
public class BladePart : MonoBehaviour 
{
	/// <summary>
	/// Edge length of the flat cubes that OnDrawGizmosSelected draws at the two bounds.
	/// </summary>
	public const float	PLANE_SIZE = 0.5f;
	/// <summary>
	/// Values count up from 0, so ATTACK is 0 and BURST is 5.
	/// </summary>
	public enum AttributeType
	{
		ATTACK = 0, 
		DEFENSE,
		STAMINA,
		WEIGHT,
		AGILITY,
		BURST
	}
	public int      Attack;
    public int      Defense;
    public int      Stamina;
    public int      Weight;
    public int      Agility;
    public int      Burst;
    public string[] Effects;
    public float    TopBound;   // measured in meters
    public float    BottomBound; // measured in meters
    public bool     RipFire;
    public bool     RC;
    public bool     TimeLocked;
    public bool     ContestPart;
    public Ability.AbilityType SwitchStrikeAbility;
    public float    AbilityRechargeTime = 10;

    public bool IsEnabled = true;

    // this is for Fusion representation
    public bool  IsPlaceholder;

    // High level data

    // name of part for market shows in the UI 
    public string   PartName    = "NoName";

    // name of part for Fusion
    public string   AliasName   = "NoName";
    
    // CMS wants blades to sort a particular way despite their name. Use this to sort in market
    public string   SortName    = string.Empty;

    // name of part geometry in the resources folder 
    public string   GeoName     = "NoName";

    // rotation around the y axis applied to the loaded geometry
    public float    GeoRotation;

    // unlock flag default do not unlock
    private bool    mUnlocked   = false;     

    // level for the part default is base level
    private int     mLevel      = 0; 		

    // experience modifier based on level 
    private float   mExpMult    = 0.48225f;
                                  		  
  	/// <summary>
  	/// Filled once by Initialize from this GameObject's components; null until then, which makes
  	/// SetVariant fall straight to variant 0.
  	/// </summary>
  	BladeVariant[]  mVariants; 
  	/// <summary>
  	/// Holds a variant Id, not an array index.
  	/// </summary>
  	int             mCurrentVariant;
  	bool            mInitialized;

    /// <summary>
    /// Geometry instance parented under this object; SetVariant destroys it before loading the next
    /// one.
    /// </summary>
    private GameObject mGeo;
	private string mCurrentGeoName = string.Empty;

	/// <summary>
	/// At most one dome exists, because SetVariant destroys the old one before it may build a new
	/// one.
	/// </summary>
	private BladeTampoDome tampoDome;

	public int AbilityValue;

	/// <summary>
	/// For example TopBound 0.03 and BottomBound -0.01 give a height of 0.04 m.
	/// </summary>
	public float Height
	{
		get { return TopBound - BottomBound; }
	}

	/// <summary>
	/// Each Amount is stat × 0.1 × mExpMult; Attack 50 with the default multiplier 0.48225 gives
	/// 2.41125.
	/// </summary>
	public float AttackAmount
	{
		get { return Attack * 0.1f * mExpMult; }
	}

	public float DefenseAmount
	{
		get { return Defense * 0.1f * mExpMult; }
	}

	public float StaminaAmount
	{
		get { return Stamina * 0.1f * mExpMult; }
	}

	public float WeightAmount
	{
		get { return Weight * 0.1f * mExpMult; }
	}

	public float AgilityAmount
	{
		get { return Agility * 0.1f * mExpMult; }
	}

	public float BurstAmount
	{
		get { return Burst * 0.1f * mExpMult; }
	}

	public int Level
	{
		get { return mLevel; }
	}

	public bool Unlocked
	{
		get { return mUnlocked; }
	}

	public int CurrentVariant
	{
		get { return mCurrentVariant; }
	}
	
	//--------------------------------------------------------------------
	void Start () 
	{
		Initialize();
	}
	//--------------------------------------------------------------------
	void OnDrawGizmosSelected()
	{
		// The matrix puts the gizmos in the part's local space, so two thin 0.5 × 0.5 green planes
		// mark TopBound and BottomBound.
		Gizmos.color = new Color(0, 1, 0, 0.5F);
		Gizmos.matrix = transform.localToWorldMatrix;
		Gizmos.DrawCube(new Vector3(0, TopBound, 0), new Vector3(PLANE_SIZE, 0.001f, PLANE_SIZE));
		Gizmos.DrawCube(new Vector3(0, BottomBound, 0), new Vector3(PLANE_SIZE, 0.001f, PLANE_SIZE));
	}
	//--------------------------------------------------------------------
	public void Initialize()
	{
		// Later calls do nothing, so variant components added after the first call are not picked
		// up.
		if(!mInitialized)
		{
			mVariants = gameObject.GetComponents<BladeVariant>();
			mInitialized = true;
		}
	}
	//--------------------------------------------------------------------
	public void Unlock()
	{
		mUnlocked = true;
	}
	//--------------------------------------------------------------------
	public void SetLevel(int level)
	{
		mLevel = level;

		// Every Amount property reads this multiplier, so the new level changes them at once.
		mExpMult = PlayerSaveDataManager.GetLevelBonus(mLevel);
	}
	//--------------------------------------------------------------------
	public void SetWasCoppied(BladePart source)
	{
		// Takes over the source's geometry name and, if the source had geometry, treats child 0 of
		// this transform as that geometry.
		mCurrentGeoName = source.mCurrentGeoName;
		if(source.mGeo != null)
		{
			mGeo = transform.GetChild(0).gameObject;
		}
	}
	//--------------------------------------------------------------------
	void LoadGeo(string name)
	{
		// The folder follows the subclass: BladeLayer uses LayersGeo, BladeDisk uses DisksGeo and
		// any other part uses DriversGeo, so a layer named X loads "BladeParts/LayersGeo/X".
		string path = string.Empty;
		if(this is BladeLayer)
		{
			path = "BladeParts/LayersGeo/" + name;
		}
		else if(this is BladeDisk)
		{
			path = "BladeParts/DisksGeo/" + name;
		}
		else
		{
			path = "BladeParts/DriversGeo/" + name;
		}

		GameObject pref = Resources.Load<GameObject>(path);
		if(pref == null)
		{
			Debug.LogError("Unable to find: " + path);
		}
		mGeo = Instantiate(pref) as GameObject;
		// Passing false keeps the prefab's local values; position and rotation are then set
		// explicitly below.
		mGeo.transform.SetParent(gameObject.transform, false);
		mGeo.layer = gameObject.layer;
		// The result includes mGeo's own transform, so the layer is copied to the whole hierarchy
		// and any layer-based camera or culling treats it like this part.
		Transform [] trans = mGeo.transform.GetComponentsInChildren<Transform>();
		for (int i=0; i<trans.Length; ++i)
		{
			trans[i].gameObject.layer = gameObject.layer;
		}
		
        mGeo.transform.localPosition = Vector3.zero;

 		// Turns the geometry GeoRotation degrees about the y axis.
 		Quaternion q = new Quaternion();
		q.eulerAngles = new Vector3(0, GeoRotation, 0);
		mGeo.transform.localRotation = q;

		mGeo.SetActive(true);

		mCurrentGeoName = name;
	}
	//--------------------------------------------------------------------
	public void SetVariant(int id)
	{
		// With no variants gathered yet, nothing is touched and only the current variant is reset
		// to 0.
		if(mVariants != null)
		{
			// The old geometry goes before the id is searched, so an id with no match leaves the
			// part with no geometry.
			if(mGeo != null)
			{
				Destroy(mGeo);
				mGeo = null;
				mCurrentGeoName = string.Empty;
			}
			for(int i = 0; i < mVariants.Length; ++i)
			{
				if(mVariants[i].Id == id)
				{
					// get effect for variant
					string effect = mVariants[i].EffectName;
					// Effect names of all variants are taken out before the chosen one goes in:
					// Effects {Spin, FireA}, variant effects FireA and IceB, choosing IceB gives
					// {Spin, IceB}.
					if(!string.IsNullOrEmpty(effect) || Effects != null)
					{
						// Effects may be null. Effects of any variant are removed before this
						// variant's effect is added.
						List<string> list = new List<string>(Effects ?? new string[0]);
						list.RemoveAll(e => mVariants.Any(v => v.EffectName == e));
						if(!string.IsNullOrEmpty(effect))
						{
							list.Add(effect);
						}
						Effects = list.ToArray();
					}

					// The variant's own geometry wins; otherwise the part's GeoName is used unless
					// it is still "NoName", in which case no geometry is loaded.
					if(mVariants[i].GeoName != string.Empty)
					{
						LoadGeo(mVariants[i].GeoName);
					}
					else if(GeoName != "NoName")
					{
						LoadGeo(GeoName);
					}

					// Variants with materials replace the materials; variants without them only
					// recolour the existing ones.
					if(mVariants[i].Materials != null && mVariants[i].Materials.Length > 0)
					{
						mCurrentVariant = id;

						// Searches this object and every child, so the new geometry and any
						// existing dome are included.
						MeshRenderer [] meshes = GetComponentsInChildren<MeshRenderer>();
						if(meshes != null)
						{
							foreach(MeshRenderer mesh in meshes)
							{
								// One variant material on a mesh with several slots fills every
								// slot: 3 slots become [M, M, M].
								if(mVariants[i].Materials.Length == 1 && mesh.materials.Length != 1)
								{
									Material [] mats = new Material[mesh.materials.Length];
									// A colour with alpha 0 leaves the material's own colour; the
									// colour is set on the variant's Material object itself.
									if(mVariants[i].MainColor.a > 0)
									{
										mVariants[i].Materials[0].SetColor("_MainColor", mVariants[i].MainColor);
									}

									if(mVariants[i].ReflectColor.a > 0)
									{
										mVariants[i].Materials[0].SetColor("_ReflectColor", mVariants[i].ReflectColor);
									}

									for(int b = 0; b < mats.Length; ++b)
									{
										mats[b] = mVariants[i].Materials[0];
									}
									mesh.materials = mats;
								}
								else
								{
									mesh.materials = mVariants[i].Materials;
								}
							}

							// DestroyImmediate removes the old dome at once, before a new one may
							// be built.
							if(tampoDome != null)
							{
								 DestroyImmediate(tampoDome.gameObject);
					        }

							if(this is BladeLayer)
					        {
					        	// Layers without a tampo get no dome, and the method ends here.
					        	if((this as BladeLayer).HasTampo == false)
					        	{
					        		return;
					        	}

					            // The dome is parented to mGeo, so geometry must have been loaded
					            // above; it takes mGeo's scale, the TampoYOffset height,
					            // GeoRotation about y and this object's layer.
					            if (mVariants[i].Type == BladeVariant.SkinType.Premium || mVariants[i].Type == BladeVariant.SkinType.Ultimate)
					            {
					            	float tampoYoffset = (this as BladeLayer).TampoYOffset;

					                var tampoPref = Resources.Load("BladeParts/LayerTampo") as GameObject;
					                var tampoDomeTemp = GameObject.Instantiate(tampoPref) as GameObject;
					                tampoDome = tampoDomeTemp.GetComponent<BladeTampoDome>();
					                tampoDome.SetLayer(this as BladeLayer);
					                tampoDome.transform.SetParent(mGeo.transform);
									tampoDome.transform.localScale = mGeo.transform.localScale;
									tampoDome.transform.localPosition = new Vector3(0f,tampoYoffset,0);
									tampoDome.transform.localEulerAngles = new Vector3(0,GeoRotation,0);

									Utility.SetLayer(tampoDome.transform, gameObject.layer);
					            }
					        }
						}
						
					}
					else
					{
						mCurrentVariant = id;

						MeshRenderer [] meshes = GetComponentsInChildren<MeshRenderer>();
						if(meshes != null)
						{
							foreach(MeshRenderer mesh in meshes)
							{
								// Only materials whose names contain BottomPlastic or Metal get
								// the variant's main and reflect colours; all others are left as
								// they are.
								Material [] mats = mesh.materials;
								for( int j=0; j<mats.Length; ++j )
								{
									if(mats[j].name.Contains("BottomPlastic") || mats[j].name.Contains("Metal"))
									{
										mats[j].SetColor("_MainColor", mVariants[i].MainColor);
										mats[j].SetColor("_ReflectColor", mVariants[i].ReflectColor);
									}
								}
							}
						}
					}
					// Stops at the first variant with this Id, so later ones with the same Id are
					// never applied.
					return;
				}
			}
		}
		mCurrentVariant = 0;
	}
	//--------------------------------------------------------------------
	public BladeVariant[] GetVariants()
	{
		// Returns the array itself, or null before Initialize.
		return mVariants;
	}
    //--------------------------------------------------------------------
    /// <summary>
    /// Get the current variant of Blade Part.
    /// </summary>
    /// <returns>The current variant</returns>
    public int GetCurrentVariant()
    {
        return mCurrentVariant;
    }
	//--------------------------------------------------------------------
	public Color GetSwatchColor(int variantId)
	{
		// White when no variant matches; the loop does not stop, so with a shared Id the last
		// match wins, unlike GetSwatchColor() below, which returns the first.
		Color color = Color.white;
		for(int i = 0; i < mVariants.Length; ++i)
		{
			if(mVariants[i].Id == variantId)
			{
				color = mVariants[i].SwatchColor;
			}
		}
		return color;
	}
    //--------------------------------------------------------------------
    public BladePartId GetBladePartId()
    {
        // Layers map to TOP, disks to MIDDLE and every other part to BOTTOM; the GameObject name
        // is used, not PartName.
        if (this is BladeLayer)
        {
            return new BladePartId(this.name, mCurrentVariant, BladeManager.BladePartType.TOP);
        }
        else if (this is BladeDisk)
        {
            return new BladePartId(this.name, mCurrentVariant, BladeManager.BladePartType.MIDDLE);
        }
        else
        {
            return new BladePartId(this.name, mCurrentVariant, BladeManager.BladePartType.BOTTOM);
        }
    }
	//--------------------------------------------------------------------
	public Color GetMainColor()
	{
		// The first variant whose Id equals the current one supplies the colour; white when none
		// does.
		foreach(BladeVariant variant in mVariants)
		{
			if(variant.Id == mCurrentVariant)
			{
				return variant.MainColor;
			}
		}
		return Color.white;
	}
	//--------------------------------------------------------------------
	public Color GetReflectColor()
	{
		foreach(BladeVariant variant in mVariants)
		{
			if(variant.Id == mCurrentVariant)
			{
				return variant.ReflectColor;
			}
		}
		return Color.white;
	}
	//--------------------------------------------------------------------
	public Color GetSwatchColor()
	{
		foreach(BladeVariant variant in mVariants)
		{
			if(variant.Id == mCurrentVariant)
			{
				return variant.SwatchColor;
			}
		}
		return Color.white;
	}
	//--------------------------------------------------------------------
	public Bounds GetGeoBounds()
	{
		// Without geometry this returns a zero-size Bounds at the origin; otherwise it gives the
		// root mesh's bounds in mesh space.
		Bounds b = new Bounds();
		if(mGeo != null)
		{
			b = mGeo.GetComponent<MeshFilter>().mesh.bounds;
		}
		return b;
	}
    public string GetSortName()
    {
        // Falls back to PartName when SortName is null or empty.
        return string.IsNullOrEmpty(SortName) ? PartName : SortName;
    }
}
