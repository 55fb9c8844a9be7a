/*
 * Shows a launcher reward. Init looks up the first id in the list, instantiates an intro scene
 * holding that launcher's model, then unlocks it, makes it current and saves. LateUpdate spins the
 * intro each frame until Close destroys it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class BeymasterLauncherUnlockPanel : MonoBehaviour
{
    public Text HeadlineText;
    public Text SubheadlineText;
    
    private GameObject _launcherIntro;
    
    private float rotationSpeed = -15.0f;
    private float rotationMultiplier = 1.0f;
    
    public void Init( List<int> unlockIdList )
    {
        // Only the first id is used, and an empty list throws ArgumentOutOfRangeException before
        // anything is unlocked.
        int launcherId = unlockIdList [ 0 ];
        LoadLauncher( launcherId );

        PlayerSaveDataManager.Instance.UnlockLauncher( launcherId );

        PlayerSaveDataManager.Instance.SetCurrentLauncher( launcherId );
        PlayerSaveDataManager.Instance.SavePlayerData( false );
    }
    
    public void Open()
    {
        gameObject.SetActive( true );
    }
    
    public void Close()
    {
        if (_launcherIntro != null) {
            Object.Destroy(_launcherIntro.gameObject);
            _launcherIntro = null;
        }
        
        gameObject.SetActive( false );
    }
    
    private void LoadLauncher( int id )
    {
        Launcher launcher = null;
        // This is a linear search. If no launcher matches, nothing is instantiated and the
        // headline keeps its old text, but Init still unlocks, selects and saves the id.
        foreach ( Launcher candidate in LauncherManager.Instance.GetLaunchers() )
        {
            if ( candidate.Id == id )
            {
                launcher = candidate;
                break;
            }
        }

        if ( launcher != null )
        {
            _launcherIntro = (GameObject)Instantiate( Resources.Load( "UI/LauncherIntro" ) );

            GameObject launcherObject = (GameObject)Instantiate( Resources.Load( "LaunchAssets/" + launcher.Prefab ) );
            launcherObject.transform.SetParent( _launcherIntro.transform.Find( "Positioner" ), false );
            launcherObject.transform.localPosition = new Vector3( 0.0f, 0.25f, 0.0f );
            Utility.SetLayer( launcherObject.transform, _launcherIntro.layer );

            HeadlineText.text = launcher.Name.ToUpper();
        }
    }
    
    private void LateUpdate()
    {
        if ( _launcherIntro != null)
        {
            // At -15 degrees per second the intro turns a full circle in 24 seconds.
            _launcherIntro.transform.Rotate( 0.0f, rotationSpeed * Time.deltaTime * rotationMultiplier, 0.0f );
        }
    }
}
