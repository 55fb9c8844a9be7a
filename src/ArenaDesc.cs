/*
 * Holds per-arena settings: names, colours, positions, and the ground and line materials that
 * Arena.SetMaterials assigns to its seven submeshes.
 */
using UnityEngine;

public class ArenaDesc : MonoBehaviour {
	
    public string ArenaName;
    public string Prefab;
    public string Thumbnail;
    public string Background;
    public Color LightColor;
    public Color UIColor;

    public bool IsSlingShock;
    public int Id;
    public float YPos;
	public float StadiumYPos;
    public bool Unlocked;

    public string GroundMaterialPath;
    public Material CrossLineMaterial;
    public Material CrossLineGlowMaterial;
    public Material InnerCircleLineMaterial;
    public Material InnerCircleGlowMaterial;
    public Material OuterCircleLineMaterial;
    public Material OuterCircleLineGlowMaterial;

    public Cubemap ArenaEnveMap;

    public string ReleaseDate;
    public bool ShouldHide
    {
        get {
            // ReleaseDate is read as month/day/year split on '/', and the arena stays hidden while
            // the saved server time is before that date. Any failure in the try, such as too few
            // parts, non-numeric text or an invalid date, falls through to the Id check, as does
            // an empty date.
            if (!string.IsNullOrEmpty(ReleaseDate))
            {
                try
                {
                    string[] date = ReleaseDate.Split('/');
                    int month = int.Parse(date[0]);
                    int day = int.Parse(date[1]);
                    int year = int.Parse(date[2]);

                    System.DateTime time = new System.DateTime(year, month, day);

                    return PlayerSaveDataManager.Instance.LastServerTime < time;
                }catch { }

            }
            
            return Id < 0; 
        }
    }
    public Vector3 ArenaOrbitPosition = new Vector3(20f, 20f, 8f);
    public float FlyByHeight = 60f;
}
