/*
 * Holds a lazily created, shared player profile: the chosen icon id, icon color and region, plus
 * lookup tables that turn icon ids and regions into Unity Resources paths. Initialize must run
 * once before the lookup methods are used; it copies saved values from PlayerSaveDataManager and
 * fills the tables from the "Regions" and "ProfileIcons" resource folders. Icon and color changes
 * go through property setters that raise events. Region globe textures are cached as PNG files
 * under persistentDataPath and only rendered through a GlobeCapture prefab when the file is
 * missing.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Linq;

public class PlayerProfileModel
{
    public delegate void PlayerProfileColorChangeDelegate( Color color );
    public delegate void PlayerProfileIconChangeDelegate( int iconId );
    public event PlayerProfileColorChangeDelegate OnColorChange;
    public event PlayerProfileIconChangeDelegate OnIconChange;

    /// <summary>
    /// Created on first read of Instance with no locking; the constructor loads nothing, so
    /// Initialize is still required.
    /// </summary>
    private static PlayerProfileModel _instance;
    public const string REGION_GLOBE_DIRECTORY = "/RegionGlobe/";


    private Color _iconColor;
    private int _icon;
    private ProfileRegion _selectedRegion;

    public static PlayerProfileModel Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new PlayerProfileModel();
            }

            return _instance;
        }
    }

    public bool Initialized
    {
        get { return _initialized; }
    }

    public Color IconColor
    {
        get { return _iconColor; }
        set
        {
            // Raises OnColorChange on every assignment, even when the color is unchanged.
            _iconColor = value;

            if (OnColorChange != null)
            {
                OnColorChange(_iconColor);
            }
        }
    }

    public int Icon
    {
        get
        {
            return _icon;
        }
        set
        {
            _icon = value;

            if( OnIconChange != null )
            {
                OnIconChange( _icon );
            }
        }
    }


    public int IconCount
    {
        get
        {
            return iconSpriteDictionary.Count;
        }
    }

    public int RegionCount
    {
        get
        {
            return regionNames.Count;
        }
    }

    public Sprite CurrentIconSprite
    {
        get
        {
            return GetIconById( Icon );
        }
    }

    /// <summary>
    /// Maps the numeric icon id parsed from the sprite name to its Resources path.
    /// </summary>
    private Dictionary<int, string> iconSpriteDictionary;
    private Dictionary<ProfileRegion, string> regionDictionary;
    /// <summary>
    /// Position of each region in regionNames, in the order LoadAll returned the regions.
    /// </summary>
    private Dictionary<ProfileRegion, int> regionIndexes;

    private List<string> regionNames;
    private List<int> iconIds;

    public List<int> GetIconIds()
    {
        return iconIds;
    }

    public Sprite GetIconById(int id)
    {
        string iconPath;
        if (iconSpriteDictionary.TryGetValue(id, out iconPath))
        {
            return Resources.Load<Sprite>(iconPath);
        }
        // An unknown id falls back to the first path in the dictionary's enumeration; First throws
        // if no icons were loaded.
        return Resources.Load<Sprite>(iconSpriteDictionary.Values.First());
    }

    public int GetRandomIconId()
    {
        List<int> iconIds = new List<int>();
        iconIds.AddRange(iconSpriteDictionary.Keys);

        // The integer overload of Random.Range excludes its upper bound, so the index stays within
        // 0 to Count-1.
        int randomIndex = Random.Range(0, iconIds.Count);
        return iconIds[randomIndex];
    }

    public Sprite GetRandomIcon()
    {
        List<int> iconIds = new List<int>( );
        iconIds.AddRange( iconSpriteDictionary.Keys );

        int randomIndex = Random.Range( 0, iconIds.Count );
        return GetIconById( iconIds[ randomIndex ] );
    }

    public Color GetRandomIconColor()
    {
        return _iconColorList[ Random.Range( 0, _iconColorList.Count ) ];
    }

    public ProfileRegion SelectedRegion
    {
        get
        {
            return _selectedRegion;
        }
        set
        {
            _selectedRegion = value;
        }
    }

    public RegionDesc GetRegionDesc(ProfileRegion region)
    {
        string regionPath;
        if (regionDictionary.TryGetValue(region, out regionPath))
        {
            return Resources.Load<RegionDesc>(regionPath);
        }
        // An unknown region loads the first loaded region instead.
        return Resources.Load<RegionDesc>(regionNames[0]);
    }

    public RegionDesc GetRegionDesc(int index)
    {
        // Index 0 and any out-of-range index both end up loading regionNames[0].
        if (index > 0 && index < regionNames.Count)
        {
            return Resources.Load<RegionDesc>(regionNames[index]);
        }
        return Resources.Load<RegionDesc>(regionNames[0]);
    }

    public int GetRegionIndex(ProfileRegion region)
    {
        int index;
        if (regionIndexes.TryGetValue(region, out index))
        {
            return index;
        }
        // An unknown region yields 0, which points to the same first region that GetRegionDesc
        // falls back to.
        return 0;
    }

    public Texture2D GetRegionTexture( RegionDesc region, string screenSide = "left" )
    {
        // Creates the cache folder if it is missing and otherwise returns the existing one.
        DirectoryInfo dir = Directory.CreateDirectory( Application.persistentDataPath + REGION_GLOBE_DIRECTORY );
        // For a region named "X" and the default side, the cache file is "X_left.png".
        string fileName = region.RegionName + "_" + screenSide + ".png";

        Texture2D capturedTexture = new Texture2D( 1024, 1024, TextureFormat.ARGB32, false );


        if ( File.Exists( dir.FullName + fileName ) == true )
        {
            // LoadImage replaces the texture's size and pixels with those of the stored PNG.
            capturedTexture.LoadImage( File.ReadAllBytes( dir.FullName + fileName ) );
        }
        else
        {
            // Cache miss: the capture prefab is spawned, rendered for this region and side, then
            // destroyed, and the result is written as PNG so the next call reads the file.
            GameObject globeCaptureGO = Resources.Load<GameObject>( "UI/RegionGlobeCapture" );
            GameObject globeCaptureInstance = GameObject.Instantiate( globeCaptureGO );
            globeCapture = globeCaptureInstance.GetComponent<GlobeCapture>( );
            capturedTexture =  globeCapture.GetCapture( region, screenSide );

            GameObject.DestroyImmediate( globeCaptureInstance );

            File.WriteAllBytes( dir.FullName + fileName, capturedTexture.EncodeToPNG( ) );
        }

        return capturedTexture;
    }

    private bool HasSavedRegion(string regionName)
    {
        // Stays true only if both the left and the right file for the region exist.
        bool hasSavedRegion = true;
        string dir = Application.persistentDataPath + REGION_GLOBE_DIRECTORY;
        string leftRegionFileName = regionName + "_left.png";
        string rightRegionFileName = regionName + "_right.png";


        if (File.Exists(dir + leftRegionFileName) == false)
        {
            hasSavedRegion = false;
        }

        if (File.Exists(dir + rightRegionFileName) == false)
        {
            hasSavedRegion = false;
        }

        return hasSavedRegion;
    }

    private GlobeCapture globeCapture;

    private void OnGlobeCaptureComplete()
    {
        globeCapture.OnCaptureComplete -= OnGlobeCaptureComplete;
        GameObject.DestroyImmediate( globeCapture.gameObject );
    }

    public ProfileRegion GetRandomRegion()
    {
        System.Array enumValues = System.Enum.GetValues( typeof( ProfileRegion ) );
        // Each declared enum value has an equal chance, whether or not a RegionDesc exists for it.
        return (ProfileRegion) enumValues.GetValue( Random.Range( 0, enumValues.Length ) );
    }

    private bool _initialized = false;
    public void Initialize()
    {
        // Repeated calls are ignored, so the tables and saved values load only once.
        if (_initialized)
        {
            return;
        }

        // Writes the fields directly, so loading saved values raises no change events.
        _iconColor = PlayerSaveDataManager.Instance.ProfileIconColor;
        _icon = PlayerSaveDataManager.Instance.ProfileIcon;
        _selectedRegion = PlayerSaveDataManager.Instance.ProfileRegion;

        List<RegionDesc> regions = Resources.LoadAll<RegionDesc>("Regions").ToList();

        regionNames = new List<string>();
        regionDictionary = new Dictionary<ProfileRegion, string>( );
        regionIndexes = new Dictionary<ProfileRegion, int>( );

        for (int i = 0; i < regions.Count; i++)
        {
            RegionDesc region = regions[i];
            string path = "Regions/" + region.name;
            regionNames.Add(path );
            // If two assets share one ProfileRegion, the later one overwrites both maps while
            // regionNames keeps both entries.
            regionDictionary[region.Region] = path;
            regionIndexes[ region.Region ] = i;
        }

        Sprite[] icons = Resources.LoadAll<Sprite>("ProfileIcons");
        iconSpriteDictionary = new Dictionary<int, string>();
        iconIds = new List<int>();
        foreach (Sprite icon in icons)
        {
            // Everything after the first four characters of the sprite name must be an integer; a
            // short name, a non-numeric suffix or a duplicate id throws here.
            int id = int.Parse( icon.name.Substring(4) );
            iconSpriteDictionary.Add( id, "ProfileIcons/" + icon.name);
            iconIds.Add(id);
        }
        // Sorted ascending, so GetIconIds lists ids in numeric order whatever order the sprites
        // loaded in.
        iconIds.Sort();


        // Unity colors take 0 to 1 components, so 0 to 255 values are divided by 255; for example,
        // 160/255 is about 0.63.
        Color purple = new Color( 160.0f/255.0f, 18.0f/255.0f, 206.0f/255.0f, 1.0f );//purple
        Color green = new Color( 8f/255f, 194/255f, 0f/255f, 1f );//green
        Color orange = new Color(1.0f, 120/255f, 0f/255f, 1f);//orange
        Color red = new Color(227f/255f, 38f/255f, 37f/255f, 1f);//red
        Color blue = new Color(0f/255f, 145/255f, 1f, 1f);//blue
        Color pink = new Color(238f/255f, 24f/255f, 200/255f, 1f);//pink

        _iconColorList = new List<Color>( );
        _iconColorList.Add( purple );
        _iconColorList.Add( green );
        _iconColorList.Add( orange );
        _iconColorList.Add( red );
        _iconColorList.Add( blue );
        _iconColorList.Add( pink );




        _initialized = true;
    }

    /// <summary>
    /// Filled by Initialize with six colors; GetRandomIconColor picks one of them uniformly.
    /// </summary>
    public List<Color> _iconColorList;
}
