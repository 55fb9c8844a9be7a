using UnityEngine;

/// <summary>
/// The behaviour on the first scene's root object: it starts the game and runs its frame.
/// Awake brings up the core services and the UI, Start enters the title state (INTRO), and Update
/// steps every game system once per frame in the same order as BattleSimulator's headless frame.
/// Other code reaches it through Instance, mainly to run coroutines from plain classes.
/// </summary>
public class Main : MonoBehaviour
{
    /// <summary>
    /// The scene's world camera, with its RenderEffect and light, and the underlay camera that
    /// CameraManager looks up by name. Made here when the scene does not set them.
    /// </summary>
    public Camera MainCamera;
    public Camera UnderlayCamera;

    private static Main s_Instance;

    public static Main Instance
    {
        get { return s_Instance; }
    }

    void Awake()
    {
        s_Instance = this;

        CreateSceneCameras();

        // The scene's own managers that live on objects: videos and the remote-control blade.
        gameObject.AddComponent<VideoManager>();
        gameObject.AddComponent<RCBladeController>();

        // Job queue, save data, effects, audio, spine, dialogs, input and notifications.
        PlatformCore.InitializeCore();

        // The UI camera and root, and with them the dialog parents and the UI scale.
        UIManager.Instance.Initialize();

        // The managers that load their data once at start.
        BuffManager.Instance.Initialize();
        BladeManager.Instance.Initialize();
        CameraManager.Instance.Initialize();
        ProjectileManager.Instance.Initialize();
        NetworkVariableManager.Instance.Initialize();
        NetworkedRandom.Instance.Initialize();
        PopupManager.Instance.Initialize();
        AccessoryManager.Instance.Initialize();
        PromoContestManager.Instance.Initialize();
        SpecialEventManager.Instance.Initialize();
        PlayerProfileModel.Instance.Initialize();
        BattleSimulator.Instance.Initialize();
    }

    void Start()
    {
        GameStateManager.Instance.SwitchToState(BaseState.StateType.INTRO);
    }

    void Update()
    {
        float dTime = Time.deltaTime;

        if (BattleSimulator.Instance.IsActive())
        {
            // A running simulation steps its own frames.
            BattleSimulator.Instance.Update();
        }
        else
        {
            // Start hooks, timing, network, state, AI, blades, collisions, projectiles, trails, end
            // hooks, core, camera: the order BattleSimulator.RunSimulation spells out.
            BladeManager.Instance.StartUpdate();
            CameraManager.Instance.StartUpdate();
            ProjectileManager.Instance.StartUpdate();

            TimingManager.Instance.Update(dTime);
            NetworkConnectionManager.Instance.Update(dTime);
            GameStateManager.Instance.Update(dTime);
            AIBrain.Instance.Update(dTime);

            BladeManager.Instance.Update(dTime);
            BladeCollider.Instance.Update(dTime);

            ProjectileManager.Instance.Update(dTime);

            TrailManager.Instance.Update(dTime);

            BladeManager.Instance.EndUpdate();
            ProjectileManager.Instance.EndUpdate();

            PlatformCore.UpdateCore(dTime);

            CameraManager.Instance.Update(dTime);

            NetworkVariableManager.Instance.CleanOldFrames();
        }

        // The UI side, which the core does not tick: fades and flashes, dialogs being torn down,
        // score popups.
        UIManager.Instance.Update(dTime);
        DialogManager.Instance.Update();
        PopupManager.Instance.Update(dTime);
    }

    void OnApplicationQuit()
    {
        PlatformCore.ShutdownCore();
    }

    /// <summary>
    /// The world camera must exist before the UI camera, so that it is the scene's main camera.
    /// </summary>
    private void CreateSceneCameras()
    {
        if (MainCamera == null)
        {
            GameObject cameraObj = new GameObject("Main Camera");
            cameraObj.tag = "MainCamera";
            cameraObj.transform.SetParent(transform, false);
            MainCamera = cameraObj.AddComponent<Camera>();

            GameObject lightObj = new GameObject("Main Light");
            lightObj.transform.SetParent(cameraObj.transform, false);
            RenderEffect renderEffect = cameraObj.AddComponent<RenderEffect>();
            renderEffect.MainLight = lightObj.AddComponent<Light>();
            renderEffect.DefaultLightColor = Color.white;
        }

        if (UnderlayCamera == null)
        {
            GameObject underlayObj = new GameObject("3D Underlay Camera");
            underlayObj.transform.SetParent(transform, false);
            UnderlayCamera = underlayObj.AddComponent<Camera>();
        }
    }
}
