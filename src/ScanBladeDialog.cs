/*
 * Runs a camera scanning screen that looks for ArUco markers in the centre of each back-camera
 * frame, while a background thread decodes QR codes from the same pixels. A marker id is looked up
 * in four tables that Enter builds: blade configurations, arenas, launchers and accessories. The
 * first match starts a timed reveal that Update plays, and Continue then records the unlock and
 * switches game state. The QR thread only sets shared fields (join code, friend code, unrecognized
 * flag), and Update acts on them on the main thread. Enter must run before Update, because it
 * builds the tables and starts the thread, and Exit or the destroy and quit hooks raise
 * quitQRThread to end the thread's loop.
 */
using UnityEngine;
using UnityEngine.UI;
using OpenCVForUnity;
using ZXing;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading;

/// <summary>
/// Public members are assigned from the scene; the private fields hold per-visit scan state that
/// Enter resets and Exit clears.
/// </summary>
public class ScanBladeDialog : DialogController
{
    /// <summary>
    /// Fraction of a full sweep cycle gained per second: scanState grows by deltaTime * 0.75, so
    /// one out-and-back pass takes about 1.33 s.
    /// </summary>
    const float SWEEP_SPEED = 0.75f;
    /// <summary>
    /// Seconds after a detection before the found view begins to replace the scan view.
    /// </summary>
    const float SUCCESS_DELAY = 0.5f;
    /// <summary>
    /// Added to SUCCESS_DELAY, so the scan and found containers swap once counter passes 0.65 s.
    /// </summary>
    const float SUCCESS_FADE = 0.15f;
    /// <summary>
    /// At 1.15 s after a blade, arena or accessory detection the camera stops, and for blades the
    /// parts intro appears.
    /// </summary>
    const float PARTS_DELAY = 1.15f;
    /// <summary>
    /// Launchers use this later point, 1.40 s, to stop the camera and reveal the launcher intro.
    /// </summary>
    const float LAUNCHER_DELAY = 1.40f;
    /// <summary>
    /// Blade header appears 3.65 s after detection, well after the parts intro has started.
    /// </summary>
    const float HEADER_DELAY = 3.65f;
    /// <summary>
    /// Header time for arena, launcher and accessory reveals.
    /// </summary>
    const float ARENA_HEADER_DELAY = 1.65f;

    public RawImage cameraImage;
    public GameObject scanningUI;
    public GameObject foundUI;
    public Text layerText;
    public Text diskText;
    public Text driverText;
    public Text arenaText;
    public RectTransform sweepLine;
    public RectTransform scanIcon;
    public HexGrid hexGrid;
    public CanvasGroup scanContainer;
    public CanvasGroup foundContainer;
    public GameObject foundOverlay;
    public GameObject bladeHeader;
    public GameObject headlineContainer;
    public GameObject arenaHeader;
    public Image arenaImage;
    public PromptController alreadyScannedPopup;
    public PromptController allowCameraAccessPrompt;
    public PromptController declinedCameraAccessPrompt;
    public PromptController accessoryUnlockRewardPrompt;

    /// <summary>
    /// Requested capture size only; the real size is read from the texture on the first updated
    /// frame.
    /// </summary>
    public int requestWidth = 640;
    public int requestHeight = 480;
    public GameObject cameraFade;
    public Text camUpdateText;
    /// <summary>
    /// Consecutive Update frames with no new camera frame; past 100 before initialization it
    /// triggers the camera access prompt.
    /// </summary>
    private int cameraFrameStallCount = 0;

    private bool hasPromptedUser = false;
    private GameObject launcherIntro;
    private BladeIntro partsIntro;
    /// <summary>
    /// Sweep animation phase, kept in [0, 1) by the modulo in Update.
    /// </summary>
    private float scanState;
    /// <summary>
    /// Seconds since the current detection; Enter resets it to zero and each reveal branch in
    /// Update reads it against the delay constants.
    /// </summary>
    private float counter;
    /// <summary>
    /// ProcessId fills one of these four detection fields; Update and Continue test them in the
    /// same order: configuration, arena, launcher, accessory.
    /// </summary>
    private ArenaDesc detectedArena;
    private BladeConfiguration detectedConfiguration;
    private Launcher detectedLauncher;
    private AccessoryDesc detectedAccessory;
    /// <summary>
    /// Becomes true once buffers are sized from the first real frame; the QR thread reads nothing
    /// before that.
    /// </summary>
    private bool isInitialized = false;
    private int actualWidth;
    private int actualHeight;
    private Texture2D texture;
    private Mat rgbaMat;
    /// <summary>
    /// Filled on the main thread each frame by the Mat conversion and read by the QR thread's
    /// decoder.
    /// </summary>
    private Color32[] colorBuffer;
    private ArUcoDetector detector;
    private WebCamTexture webCamTexture;
    private WebCamDevice webCamDevice;
    private Dictionary<int, BladeConfiguration> configurations;
    private Dictionary<int, ArenaDesc> arenas;
    private Dictionary<int, Launcher> launchers;
    private Dictionary<int, AccessoryDesc> accessories;
    private string idBuilder = string.Empty;
    /// <summary>
    /// Extra blade descriptions that ProcessId queues for certain configuration ids; Continue saves
    /// them and clears the list.
    /// </summary>
    private List<BladeDescription> driverUnlocks;
    private Thread qrThread;
    private bool quitQRThread = false;
    /// <summary>
    /// Set by the QR thread when a decode returns a result, pausing further decodes until
    /// DismissAlreadyScanned or OnSuccessfulQRScan clears it.
    /// </summary>
    private bool qrCodeProcessing = false;
    /// <summary>
    /// Raised on the QR thread when CheckQRCode fails; Update shows the message on the main thread.
    /// </summary>
    private bool unrecognizedQRCode = false;
    /// <summary>
    /// Written by CheckQRCode on the QR thread; Update starts the matching coroutine and nulls the
    /// field so it runs once.
    /// </summary>
    private string specialEventJoinCode = null;
    private string scannedFriendCode = null;

    /// <summary>
    /// Resets the UI to its scanning look, picks and starts a camera, launches the QR thread and
    /// rebuilds the id lookup tables.
    /// </summary>
    public override void Enter()
    {
        cameraFrameStallCount = 0;
        hasPromptedUser = false;
        AudioManager.Instance.PlayCue("Audio/Cues/Scan_Start");
        // A fresh parts intro is made on each visit, kept hidden until the reveal, and destroyed
        // in Exit.
        partsIntro = Instantiate(Resources.Load<BladeIntro>("UI/BladePartsIntro"));
        partsIntro.gameObject.SetActive(false);
        foundOverlay.SetActive(false);
        hexGrid.Reset();
        sweepLine.gameObject.SetActive(true);
        counter = 0.0f;
        scanContainer.alpha = 1.0f;
        foundContainer.alpha = 0.0f;
        bladeHeader.SetActive(false);
        arenaHeader.SetActive(false);
        foundUI.SetActive(false);
        scanningUI.SetActive(true);
        arenaImage.gameObject.SetActive(false);
        // Exit nulls the texture, so camera selection and detector creation run on every visit.
        if (webCamTexture == null)
        {
            detector = new ArUcoDetector();
            var devices = WebCamTexture.devices;
            for (int i = 0; i < devices.Length; i++)
            {
                // The first device that is not front-facing wins; device 0 is the fallback, and
                // with no devices at all the texture stays null and Update only counts stalls.
                if (!devices[i].isFrontFacing)
                {
                    webCamDevice = devices[i];
                    webCamTexture = new WebCamTexture(webCamDevice.name, requestWidth, requestHeight);
                    break;
                }
            }
            if (webCamTexture == null && WebCamTexture.devices.Length > 0)
            {
                webCamDevice = WebCamTexture.devices[0];
                webCamTexture = new WebCamTexture(webCamDevice.name, requestWidth, requestHeight);
            }
        }
        if (webCamTexture != null)
        {
            webCamTexture.Play();
        }
        // A null texture here leaves the camera image without a texture.
        cameraImage.texture = webCamTexture;

        // Cleared before the new thread starts, so its loop runs until Exit, a successful QR scan
        // or a stopped camera raises the flag again.
        quitQRThread = false;
        qrThread = new Thread(DecodeQR);
        // As a background thread it does not keep the process alive on shutdown.
        qrThread.IsBackground = true;
        qrThread.Start();

        // Each table is keyed by descriptor Id; the indexer overwrites, so with duplicate Ids the
        // last entry in the manager's array or list is kept.
        configurations = new Dictionary<int, BladeConfiguration>();
        BladeConfiguration[] bladeConfigs = BladeManager.Instance.GetBladeConfigurations();
        foreach (BladeConfiguration c in bladeConfigs ) { configurations[c.Id] = c; }
        arenas = new Dictionary<int, ArenaDesc>();
        ArenaDesc[] arenaDescs = ArenaManager.Instance.GetArenaDescs();
        foreach (ArenaDesc a in arenaDescs) { arenas[a.Id] = a; }
        launchers = new Dictionary<int, Launcher>();
        List<Launcher> launchDescs = LauncherManager.Instance.GetLaunchers();
        foreach (Launcher l in launchDescs) { launchers[l.Id] = l; }
        accessories = new Dictionary<int, AccessoryDesc>();
        AccessoryDesc[] accessoryDescs = AccessoryManager.Instance.GetAccessoryDescs();
        foreach (AccessoryDesc n in accessoryDescs) { accessories[n.Id] = n; }
        idBuilder = string.Empty;

        base.Enter();
        Entered();
    }

    public void CameraAccessDeclined()
    {
        // Replaces the allow prompt with the declined prompt.
        allowCameraAccessPrompt.Close();
        declinedCameraAccessPrompt.Open();
    }

    public void OpenAppSettings()
    {
    }

    /// <summary>
    /// Stops the camera, ends the QR loop, clears detection state and destroys any intro objects
    /// made this visit.
    /// </summary>
    public override void Exit(bool terminate)
    {
        base.Exit(terminate);

        if (webCamTexture != null)
        {
            webCamTexture.Stop();
            webCamTexture = null;
        }
        // The thread checks this flag only at the top of each loop pass, so it ends after its
        // current pass, which includes up to a 200 ms sleep.
        quitQRThread = true;
        isInitialized = false;
        configurations = null;
        detectedConfiguration = null;
        detectedArena = null;
        detectedLauncher = null;
        detectedAccessory = null;
        if(partsIntro != null)
        {
            DestroyImmediate(partsIntro.gameObject);
        }
        if(launcherIntro != null)
        {
            DestroyImmediate(launcherIntro.gameObject);
        }
        Exited();
    }

    /// <summary>
    /// Each frame takes one of five branches: four reveal timelines driven by counter, or the
    /// scanning pass. QR results from the worker thread are then handled.
    /// </summary>
    private void Update()
    {
        if (detectedConfiguration != null)
        {
            // Example timeline for a blade: at 0.7 s the found container replaces the scan
            // container, at 1.2 s the camera has stopped and the parts intro shows, at 3.7 s the
            // header appears.
            counter += Time.deltaTime;
            if (counter > (SUCCESS_DELAY + SUCCESS_FADE))
            {
                float alpha = Mathf.Clamp01((counter - SUCCESS_DELAY) / SUCCESS_FADE);
                foundContainer.alpha = 1.0f;
                scanContainer.alpha = 0.0f;
            }
            if (counter > PARTS_DELAY)
            {
                if(webCamTexture != null)
                {
                    webCamTexture.Stop();
                }
                // Runs on every frame past PARTS_DELAY; activating an object that is already
                // active has no effect.
                partsIntro.gameObject.SetActive(true);
            }
            // The activeSelf check makes the header activation happen once.
            if (counter >  HEADER_DELAY && !bladeHeader.activeSelf)
            {
                bladeHeader.SetActive(true);
            }
        }
        else if (detectedArena != null)
        {
            counter += Time.deltaTime;
            if (counter > (SUCCESS_DELAY + SUCCESS_FADE))
            {
                float alpha = Mathf.Clamp01((counter - SUCCESS_DELAY) / SUCCESS_FADE);
                foundContainer.alpha = 1.0f;
                scanContainer.alpha = 0.0f;
            }
            if (counter > PARTS_DELAY)
            {
                if (webCamTexture != null)
                {
                    webCamTexture.Stop();
                }
            }
            // Arena reveals show the thumbnail image together with the header.
            if (counter > ARENA_HEADER_DELAY && !arenaHeader.activeSelf)
            {
                arenaHeader.SetActive(true);
                arenaImage.gameObject.SetActive(true);
            }
        }
        else if (detectedLauncher != null)
        {
            counter += Time.deltaTime;
            if (counter > (SUCCESS_DELAY + SUCCESS_FADE))
            {
                float alpha = Mathf.Clamp01((counter - SUCCESS_DELAY) / SUCCESS_FADE);
                foundContainer.alpha = 1.0f;
                scanContainer.alpha = 0.0f;
            }
            if (counter > LAUNCHER_DELAY)
            {
                if (webCamTexture != null)
                {
                    webCamTexture.Stop();
                }
                // Only present if ProcessId instantiated it for this launcher.
                if(launcherIntro != null)
                {
                    launcherIntro.SetActive(true);
                }
            }
            if (counter > ARENA_HEADER_DELAY && !arenaHeader.activeSelf)
            {
                arenaHeader.SetActive(true);
            }
        }
        else if (detectedAccessory != null)
        {
            counter += Time.deltaTime;
            if (counter > (SUCCESS_DELAY + SUCCESS_FADE))
            {
                float alpha = Mathf.Clamp01((counter - SUCCESS_DELAY) / SUCCESS_FADE);
                foundContainer.alpha = 1.0f;
                scanContainer.alpha = 0.0f;
            }
            if (counter > PARTS_DELAY)
            {
                if (webCamTexture != null)
                {
                    webCamTexture.Stop();
                }
            }
            // Accessory reveals reuse the arena header and image, with the sprite set in
            // ProcessId.
            if (counter > ARENA_HEADER_DELAY && !arenaHeader.activeSelf)
            {
                arenaHeader.SetActive(true);
                arenaImage.gameObject.SetActive(true);
            }
        }
        else if (!alreadyScannedPopup.gameObject.activeSelf)
        {
            // Example: at 60 fps each frame adds about 0.0125, and the phase wraps from just under
            // 1 back to 0.
            scanState = (scanState + Time.deltaTime * SWEEP_SPEED) % 1.0f;
            if (scanState < 0.5f)
            {
                // Outbound half: phase 0 gives x = -318, 0.25 gives 0 and 0.5 gives +318.
                sweepLine.anchoredPosition = new Vector2(scanState * 2.0f * 636.0f - 318.0f, 0.0f);
                sweepLine.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            }
            else
            {
                // Return half mirrors the path: phase 0.5 gives +318 and 1.0 gives -318, and the
                // negative x scale flips the line's art.
                sweepLine.anchoredPosition = new Vector2((1.0f - (scanState - 0.5f) * 2.0f) * 636.0f - 318.0f, 0.0f);
                sweepLine.localScale = new Vector3(-1.0f, 1.0f, 1.0f);
            }
            // step runs 0 to 11 per cycle and each step turns the icon a further -60 degrees, so
            // the icon ticks round twice per sweep cycle.
            int step = Mathf.FloorToInt(scanState * 12.0f);
            scanIcon.localEulerAngles = new Vector3(0.0f, 0.0f, step * -360.0f / 6.0f);

            // A frame without new camera data returns early, which also skips the QR result
            // handling at the end of Update for that frame.
            if (webCamTexture == null || !webCamTexture.didUpdateThisFrame)
            {
                cameraFrameStallCount++;
                camUpdateText.text = cameraFrameStallCount.ToString() + " initialized: " + isInitialized;
                // Prompts at most once per visit, and only if no frame has ever arrived.
                if (cameraFrameStallCount > 100 && !hasPromptedUser && !isInitialized)
                {
                    allowCameraAccessPrompt.Open();
                    hasPromptedUser = true;
                }
                return;
            }
            else
            {
                cameraFrameStallCount = 0;
            }
            if (!isInitialized)
            {
                
                // The device may deliver a size other than the one requested, so buffers are sized
                // from the live texture.
                actualWidth = webCamTexture.width; 
                actualHeight = webCamTexture.height;

                colorBuffer = new Color32[actualWidth * actualHeight];
                // Mat takes rows then columns, that is height before width.
                rgbaMat = new Mat(actualHeight, actualWidth, CvType.CV_8UC4);

                texture = new Texture2D(actualWidth, actualHeight, TextureFormat.RGBA32, false);

                float screenAspectRatio = (float)Screen.width / (float)Screen.height;
                float cameraAspectRatio = (float)actualWidth / (float)actualHeight;
                float vertMirror = webCamTexture.videoVerticallyMirrored ? -1.0f : 1.0f;

                // Stretches the image vertically by the screen aspect over the camera aspect,
                // negated if the video is vertically mirrored. Example: a 1920x1080 screen (1.778)
                // and a 640x480 camera (1.333) give a y scale of about 1.333.
                cameraImage.rectTransform.localScale = new Vector3(1.0f, (screenAspectRatio / cameraAspectRatio) * vertMirror, 1.0f);
                isInitialized = true;
                cameraImage.color = Color.white;
                // Frames are arriving, so any open camera permission prompt is closed.
                allowCameraAccessPrompt.Close();

                // fade in camera
                cameraFade.AnimateAlphaTo(0.0f, 1.0f, EaseMode.Out, EaseType.Exponential);
            }
            // Applied every frame, so the image counter-rotates by the device's current video
            // rotation.
            cameraImage.rectTransform.localEulerAngles = new Vector3(0.0f, 0.0f, -webCamTexture.videoRotationAngle);
            // The colour array is the pixel buffer used for the conversion, so colorBuffer also
            // carries this frame for the QR decoder.
            Utils.webCamTextureToMat(webCamTexture, rgbaMat, colorBuffer);

            // center crop
            int size = actualHeight / 3;
            int x = (actualWidth - size) / 2;
            Mat submat = rgbaMat.submat(size, size + size, x, x + size);
            List<ArUcoMarker> markers = detector.detectMarkers(submat);
            // The submat is released right after detection.
            submat.release();
            // Only a frame with exactly one marker counts; zero or several markers are ignored.
            if (markers.Count == 1)
            {
                // Keys in the tables are marker id plus one, so marker 0 looks up id 1.
                int id = markers[0].id + 1;
                ProcessId(id);
            }
        }
        // The unrecognized message takes precedence, and at most one of the join or friend
        // coroutines starts per frame.
        if(unrecognizedQRCode)
        {
            UnrecognizedQRCodeMessage();
        }
        else if(!String.IsNullOrEmpty(specialEventJoinCode))
        {
            StartCoroutine(JoinSpecialEvent(specialEventJoinCode));
            specialEventJoinCode = null;
        }
        else if (!String.IsNullOrEmpty(scannedFriendCode))
        {
            StartCoroutine(DoFriendRequest(scannedFriendCode));
            scannedFriendCode = null;
        }
        // Once the camera has been stopped after initialization, the QR loop is told to end.
        if(isInitialized && webCamTexture != null && !webCamTexture.isPlaying)
        {
            quitQRThread = true;
        }
    }

    /// <summary>
    /// Looks the id up in the four tables in order. Short-circuit evaluation means the first table
    /// that matches wins and later tables are not queried, and an id with no match changes nothing.
    /// </summary>
    private void ProcessId(int id)
    {
        if (configurations.TryGetValue(id, out detectedConfiguration) || arenas.TryGetValue(id, out detectedArena) || launchers.TryGetValue(id, out detectedLauncher) || accessories.TryGetValue(id, out detectedAccessory))
        {
            if(detectedConfiguration != null)
            {
                // if we have already scanned this blade id open a popup and do not show/process it
                if(PlayerSaveDataManager.Instance.HasBladeBeenScanned(detectedConfiguration, id))
                {
                    string title = Translator.Instance.Token("scan_owned_headline");
                    string text = Translator.Instance.Token("scan_owned_paragraph");
                    alreadyScannedPopup.Init(title, text);
                    alreadyScannedPopup.Open();
                    detectedConfiguration = null;
                    return;
                }

                List<int> configurationBladeIds = new List<int>();
                // scanning either tri blade promo blade will unlock the other
                if (detectedConfiguration.Id == 200 || detectedConfiguration.Id == 201)
                {
                    BladeConfiguration triConfig = null;
                    BladeConfiguration triAltConfig = null;
                    configurations.TryGetValue(200, out triConfig);
                    configurations.TryGetValue(201, out triAltConfig);
                    // Both configurations are checked with the scanned id; if either reports
                    // scanned, no drivers are queued.
                    var hasScannedTri = PlayerSaveDataManager.Instance.HasBladeBeenScanned(triConfig, id);
                    var hasScannedTriAlt = PlayerSaveDataManager.Instance.HasBladeBeenScanned(triAltConfig, id);
                    if (!hasScannedTri && !hasScannedTriAlt)
                    {
                        // each promo blade unlocks 3 hard coded drivers
                        if (detectedConfiguration.Id == 200)
                        {
                            configurationBladeIds.Add(-4);
                            configurationBladeIds.Add(-5);
                            configurationBladeIds.Add(-6);
                        }
                        if (detectedConfiguration.Id == 201)
                        {
                            configurationBladeIds.Add(-1);
                            configurationBladeIds.Add(-2);
                            configurationBladeIds.Add(-3);
                        }
                    }
                }

                // Configurations 806 and 807 each queue two fixed negative ids regardless of
                // earlier scans.
                if(detectedConfiguration.Id == 806)
                {
                    configurationBladeIds.Add(-7);
                    configurationBladeIds.Add(-8);
                }
                if(detectedConfiguration.Id == 807)
                {
                    configurationBladeIds.Add(-9);
                    configurationBladeIds.Add(-10);
                }

                if (configurationBladeIds != null && configurationBladeIds.Count > 0)
                {
                    // Each queued id is resolved through BladeManager and skipped if unknown. A
                    // found id becomes a description with that configuration's parts, values 1, 1,
                    // 1, and the negative id.
                    foreach (int otherId in configurationBladeIds)
                    {
                        BladeConfiguration otherConfig = BladeManager.Instance.GetBladeConfiguration(otherId);
                        if (otherConfig == null)
                        {
                            continue;
                        }
                        BladeDescription otherBladeDesc = new BladeDescription(otherConfig.GetTopPartId(), otherConfig.GetMiddlePartId(), otherConfig.GetBottomPartId(), 1, 1, 1);
                        otherBladeDesc.Id = otherId;
                        // Created lazily and only appended here; Continue clears it.
                        if (driverUnlocks == null)
                        {
                            driverUnlocks = new List<BladeDescription>();
                        }
                        driverUnlocks.Add(otherBladeDesc);                     
                    }
                }
                // Loads the parts into the still hidden intro, which Update shows after
                // PARTS_DELAY.
                partsIntro.LoadDescription(detectedConfiguration.GetTopPartId(), detectedConfiguration.GetMiddlePartId(), detectedConfiguration.GetBottomPartId());
                layerText.text = detectedConfiguration.Layer.PartName.ToUpper();
                AudioManager.Instance.PlayCue("Audio/Cues/Scan_BladeIntro", 500);
            }
            else if(detectedArena != null)
            {
                // if we have already scanned this arena id open a popup and do not show/process it
                if (PlayerSaveDataManager.Instance.IsArenaUnlocked(detectedArena.Id))
                {
                    string title = Translator.Instance.Token("scan_owned_headline");
                    string text = Translator.Instance.Token("scan_owned_arena_paragraph");
                    alreadyScannedPopup.Init(title, text);
                    alreadyScannedPopup.Open();
                    detectedArena = null;
                    return;
                }
                arenaText.text = detectedArena.ArenaName.ToUpper();
                // Thumbnail sprite is loaded by name from the arena icon thumbnail folder in
                // Resources.
                arenaImage.sprite = Resources.Load<Sprite>("UI/ArenaIcons/Thumbs/" + detectedArena.Thumbnail);
                AudioManager.Instance.PlayCue("Audio/Cues/Scan_SuccessNotBlade", 500);
            }
            else if (detectedLauncher != null)
            {                
                // if we have already scanned this launcher id open a popup and do not show/process it
                if (PlayerSaveDataManager.Instance.IsLauncherUnlocked(detectedLauncher.Id))
                {
                    string title = Translator.Instance.Token("scan_owned_headline");
                    string text = Translator.Instance.Token("scan_owned_arena_paragraph");
                    alreadyScannedPopup.Init(title, text);
                    alreadyScannedPopup.Open();
                    detectedLauncher = null;
                    return;
                }
                arenaText.text = detectedLauncher.Name.ToUpper();
                AudioManager.Instance.PlayCue("Audio/Cues/Scan_SuccessNotBlade", 500);
                // The intro is created hidden and shown by Update after LAUNCHER_DELAY.
                launcherIntro = Instantiate(Resources.Load<GameObject>("UI/LauncherIntro"));
                launcherIntro.SetActive(false);
                GameObject launcherObject = Instantiate(Resources.Load<GameObject>("LaunchAssets/" + detectedLauncher.Prefab));
                // Attached under the intro's "Positioner" child with local values kept, and its
                // layer set to match the intro.
                launcherObject.transform.SetParent(launcherIntro.transform.Find("Positioner"), false);
                Utility.SetLayer(launcherObject.transform, launcherIntro.layer);
            }
            else if(detectedAccessory != null)
            {
                // if we have already scanned this accessory id open a popup and do not show/process it
                if (PlayerSaveDataManager.Instance.IsAccessoryUnlocked(detectedAccessory.Id))
                {
                    string title = Translator.Instance.Token("scan_owned_headline");
                    string text = Translator.Instance.Token("scan_owned_arena_paragraph");
                    alreadyScannedPopup.Init(title, text);
                    alreadyScannedPopup.Open();
                    detectedAccessory = null;
                    return;
                }
                arenaText.text = detectedAccessory.Name.ToUpper();
                arenaImage.sprite = Resources.Load<Sprite>("UI/Accessories/" + detectedAccessory.Thumbnail);
                AudioManager.Instance.PlayCue("Audio/Cues/Scan_SuccessNotBlade", 500);
            }

            // Shared success switch for all four kinds once the scanned item is new.
            sweepLine.gameObject.SetActive(false);
            hexGrid.Lock();
            foundUI.SetActive(true);
            AudioManager.Instance.PlayCue("Audio/Cues/Scan_Success");
            scanningUI.SetActive(false);
            AmbientAudioManager.Instance.Stop(true);
            foundOverlay.SetActive(true);
        }
    }

    /// <summary>
    /// Closing the popup also resumes QR decoding, and Update resumes scanning because the popup is
    /// now hidden.
    /// </summary>
    public void DismissAlreadyScanned()
    {
        alreadyScannedPopup.Close();
        qrCodeProcessing = false;
    }

    public void Back()
    {
        // Explicit cast: if the current state is not a ScanState it throws InvalidCastException.
        ScanState scanState = (ScanState)GameStateManager.Instance.GetCurrentState();
        scanState.GoBack();
    }

    /// <summary>
    /// Commits the reveal. For a blade with queued drivers, the first call only shows and saves
    /// those drivers, and a later call, with the list now empty, starts the battle.
    /// </summary>
    public void Continue()
    {
        partsIntro.gameObject.SetActive(false);
        if (detectedConfiguration != null)
        {
            if (driverUnlocks != null && driverUnlocks.Count > 0)
            {
                partsIntro.gameObject.SetActive(false);
                headlineContainer.gameObject.SetActive(false);
                string uplockString = String.Empty;
                List<BladePartId> botList = new List<BladePartId>();
                for (int i = 0; i < driverUnlocks.Count; i++)
                {
                    BladeDescription bladeDescription = driverUnlocks[i];
                    botList.Add(bladeDescription.Bottom);
                    // Driver names are joined with ", ", for example three drivers give "A, B, C".
                    uplockString += BladeManager.Instance.GetBladeBottom(bladeDescription.Bottom).AliasName.ToUpper();
                    if (i < driverUnlocks.Count - 1)
                    {
                        uplockString += ", ";
                    }
                    // Each driver is added to the save data at once, before any blade launch.
                    PlayerSaveDataManager.Instance.AddBlade(bladeDescription, true);
                }
                partsIntro.LoadDrivers(botList);
                layerText.text = uplockString;
                driverUnlocks.Clear();
                partsIntro.gameObject.SetActive(true);
                headlineContainer.gameObject.SetActive(true);
                AudioManager.Instance.PlayCue("Audio/Cues/Scan_TriTip");
            }
            else
            {
                // The battle copy uses 10, 10, 10, while the opponent gets random parts and the
                // saved copy gets 1, 1, 1.
                BladeDescription description = new BladeDescription(detectedConfiguration.GetTopPartId(), detectedConfiguration.GetMiddlePartId(), detectedConfiguration.GetBottomPartId(), 10, 10, 10);
                BladeManager.Instance.SetLocalBlade(BladeManager.Instance.CreateSelroTor(0, true, description));
                BladePartId topPart = null;
                BladePartId middlePart = null;
                BladePartId bottomPart = null;
                BladeManager.Instance.GetRandomParts(ref topPart, ref middlePart, ref bottomPart);
                BladeDescription remoteDescription = new BladeDescription(topPart, middlePart, bottomPart, 1, 1, 1);
                BladeManager.Instance.SetRemoteBlade(BladeManager.Instance.CreateSelroTor(1, true, remoteDescription));
                AchievementManager.Instance.ScanBlade(detectedConfiguration);
                // IsRC configurations are saved with their alternate middle and bottom parts and
                // pass 4 instead of 1 to the battle state.
                if (detectedConfiguration.IsRC)
                {
                    BladeDescription partPowerDescription = new BladeDescription(detectedConfiguration.GetTopPartId(), detectedConfiguration.GetAlternateMiddlePartId(), detectedConfiguration.GetAlternateBottomPartId(), 1, 1, 1);
                    partPowerDescription.Id = detectedConfiguration.Id;
                    PlayerSaveDataManager.Instance.AddBlade(partPowerDescription, true);
                }
                else
                {
                    BladeDescription partPowerDescription = new BladeDescription(detectedConfiguration.GetTopPartId(), detectedConfiguration.GetMiddlePartId(), detectedConfiguration.GetBottomPartId(), 1, 1, 1);
                    partPowerDescription.Id = detectedConfiguration.Id;
                    PlayerSaveDataManager.Instance.AddBlade(partPowerDescription, true);
                }
                AnalyticsManager.Instance.RecordBladePurchase(detectedConfiguration.ProjectNumItemName, detectedConfiguration.Id, true);
                PlayerSaveDataManager.Instance.SavePlayerData(true);
                BeginLaunch(detectedConfiguration.IsRC);
            }
        }
        else if (detectedArena != null)
        {
            // Arena: record the achievement, unlock, save and then go to the launch minigame.
            AchievementManager.Instance.ScanArena(detectedArena);
            PlayerSaveDataManager.Instance.UnlockArena(detectedArena.Id);
            PlayerSaveDataManager.Instance.SavePlayerData(true);
            AnalyticsManager.Instance.RecordArenaPurchase(detectedArena.Id, true);
            PlayLaunchMinigame();
        }
        else if (detectedLauncher != null)
        {
            // Launcher: drop the intro object, unlock it, make it the current launcher, save, and
            // go to the launch minigame.
            Destroy(launcherIntro.gameObject);
            launcherIntro = null;
            AchievementManager.Instance.ScanLauncher(detectedLauncher);
            PlayerSaveDataManager.Instance.UnlockLauncher(detectedLauncher.Id);
            PlayerSaveDataManager.Instance.SetCurrentLauncher(detectedLauncher.Id);
            PlayerSaveDataManager.Instance.SavePlayerData(true);
            PlayLaunchMinigame();
        }
        else if (detectedAccessory!= null)
        {
            // Reward is formatted with thousands separators, for example 1500 becomes "1,500".
            string moneyString = detectedAccessory.UnlockReward.ToString("#,##0");
            string msg = "You have unlocked the " + detectedAccessory.Name + ". Here's " + moneyString + " Beycoins.";
            accessoryUnlockRewardPrompt.Init("CONGRATULATIONS!", msg);
            accessoryUnlockRewardPrompt.Open();
            AchievementManager.Instance.ScanAccessory(detectedAccessory);
            PlayerSaveDataManager.Instance.UnlockAccessory(detectedAccessory.Id);
            PlayerSaveDataManager.Instance.ModifyPoints(detectedAccessory.UnlockReward);
            // No state change here; DismissAccessoryRewardPrompt leaves the screen.
            PlayerSaveDataManager.Instance.SavePlayerData(true);
            AnalyticsManager.Instance.RecordAccessoryScanned(detectedAccessory.Id);
        }
    }

    public void DismissAccessoryRewardPrompt()
    {
        // Leaves the scan screen for the intro state after the accessory reward.
        UIManager.Instance.FadeIn();
        GameStateManager.Instance.SwitchToState(BaseState.StateType.INTRO);
    }

    /// <summary>
    /// Sets up a launch round with two random blades, each ref set overwritten by the second
    /// GetRandomParts call, and uses the saved arena when its index is zero or more.
    /// </summary>
    private void PlayLaunchMinigame()
    {
        BladePartId topPart = null;
        BladePartId middlePart = null;
        BladePartId bottomPart = null;
        BladeManager.Instance.GetRandomParts(ref topPart, ref middlePart, ref bottomPart);
        BladeDescription description = new BladeDescription(topPart, middlePart, bottomPart, 1, 1, 1);
        BladeManager.Instance.SetLocalBlade(BladeManager.Instance.CreateSelroTor(0, true, description));
        BladeManager.Instance.GetRandomParts(ref topPart, ref middlePart, ref bottomPart);
        BladeDescription remoteDescription = new BladeDescription(topPart, middlePart, bottomPart, 1, 1, 1);
        BladeManager.Instance.SetRemoteBlade(BladeManager.Instance.CreateSelroTor(1, true, remoteDescription));

        if(PlayerSaveDataManager.Instance.CurrentArena >= 0)
        {
            ArenaManager.Instance.SetCurrentArena(PlayerSaveDataManager.Instance.CurrentArena);
        }

        SelroTor localBlade = BladeManager.Instance.GetLocalBlade();
        SelroTor remoteBlade = BladeManager.Instance.GetRemoteBlade();
        localBlade.Reset();
        remoteBlade.Reset();
        NetworkVariableManager.Instance.ResetAndSync();
        ArenaManager.Instance.ShowArena(true);
        MatchManager.Instance.NewRound();
        ArenaManager.Instance.PlayIntroAnim(0.01f);
        CameraManager.Instance.PlayLightIntro(0.01f);
        UIManager.Instance.FadeIn();
        GameStateManager.Instance.SwitchToState(BaseState.StateType.LAUNCH, 1);
    }

    /// <summary>
    /// Same reset and intro sequence as PlayLaunchMinigame, but enters the battle state with a
    /// first-person camera and launches both blades at once.
    /// </summary>
    private void BeginLaunch(bool isRC)
    {
        SelroTor localBlade = BladeManager.Instance.GetLocalBlade();
        SelroTor remoteBlade = BladeManager.Instance.GetRemoteBlade();
        localBlade.Reset();
        remoteBlade.Reset();
        NetworkVariableManager.Instance.ResetAndSync();
        ArenaManager.Instance.ShowArena(true);
        MatchManager.Instance.NewRound();
        ArenaManager.Instance.PlayIntroAnim(0.01f);
        CameraManager.Instance.PlayLightIntro(0.01f);
        UIManager.Instance.FadeIn();
        GameStateManager.Instance.SwitchToState(BaseState.StateType.BATTLE, isRC ? 4 : 1);
        CameraManager.Instance.SetCamera(BaseCamera.CameraType.FIRSTPERSON, BladeManager.Instance.GetLocalBlade().transform, BladeManager.Instance.GetRemoteBlade().transform, 0.001f, new Vector3(1.5f, 0.75f, 0.0f), new Vector3(7.0f, 3.5f, 0.0f));
        LaunchBlades();
    }

    /// <summary>
    /// Launches the local blade from 2 units in front of the camera and 0.5 lower, turned about Y
    /// by 4 radians (about 229 degrees). The remote blade starts from the mirrored point and is
    /// turned the opposite way; both launch with 50.
    /// </summary>
    private void LaunchBlades()
    {
        float localDir = 1.0f;
        float remoteDir = -1.0f;
        Vector3 startPos = Vector3.zero;
        Vector3 startDir = Vector3.forward;
        CameraManager.Instance.GetCameraPosAndAtDir(ref startPos, ref startDir);
        startPos += startDir * 2.0f;
        startPos.y -= 0.5f;
        SelroTor localBlade = BladeManager.Instance.GetLocalBlade();
        localBlade.gameObject.SetActive(true);
        localBlade.SetState(SelroTor.SelroTorState.ACTIVE);
        Quaternion rot = new Quaternion();
        float yAngle = localDir * 4.0f * Mathf.Rad2Deg;
        rot.eulerAngles = new Vector3(0.0f, yAngle, 0.0f);
        Vector3 dir = rot * startDir;
        localBlade.MoveComponent.Launch(startPos, dir, 50.0f);
        // Negating x and z reflects through the vertical axis at the origin, for example (3, 1,
        // -2) becomes (-3, 1, 2), with height kept.
        startPos.x *= -1.0f;
        startPos.z *= -1.0f;
        startDir.x *= -1.0f;
        startDir.z *= -1.0f;
        SelroTor remoteBlade = BladeManager.Instance.GetRemoteBlade();
        remoteBlade.gameObject.SetActive(true);
        remoteBlade.SetState(SelroTor.SelroTorState.ACTIVE);
        yAngle = remoteDir * 4.0f * Mathf.Rad2Deg;
        rot.eulerAngles = new Vector3(0.0f, yAngle, 0.0f);
        dir = rot * startDir;
        remoteBlade.MoveComponent.Launch(startPos, dir, 50.0f);
        AIBrain.Instance.StartMatch();
        // Sets the same first-person camera again now that both blades are active and moving.
        CameraManager.Instance.SetCamera(BaseCamera.CameraType.FIRSTPERSON, BladeManager.Instance.GetLocalBlade().transform, BladeManager.Instance.GetRemoteBlade().transform, 0.001f, new Vector3(1.5f, 0.75f, 0.0f), new Vector3(7.0f, 3.5f, 0.0f));
    }

    /// <summary>
    /// Worker thread loop: polls every 200 ms and decodes only while initialized and not already
    /// handling a result.
    /// </summary>
    void DecodeQR()
    {
        // Auto rotation and the harder search are both off on the decoder.
        var reader = new BarcodeReader { AutoRotate = false, TryHarder = false };
        while (!quitQRThread)
        {
            try
            {
                if (isInitialized && !qrCodeProcessing)
                {
                    var result = reader.Decode(colorBuffer, actualWidth, actualHeight);
                    if (result != null)
                    {
                        // Set before the text is checked, so no further decodes run until a
                        // dismissal or a successful scan clears it.
                        qrCodeProcessing = true;
                        Debug.LogFormat("QR Code Result - {0}", result.Text);
                        bool success = CheckQRCode(result.Text);
                        if(!success)
                        {
                            unrecognizedQRCode = true;
                        }
                    }
                }
                Thread.Sleep(200);
            }
            catch (Exception e)
            {
                // Exceptions are logged and the loop carries on.
                Debug.LogErrorFormat("Error Decoding QR code: {0}", e.ToString());
            }
        }
    }

    /// <summary>
    /// join_code is tried before friend_code, and false means neither parameter parsed. Contains is
    /// only a substring pre-check before the regex.
    /// </summary>
    private bool CheckQRCode(string qrCode)
    {
        string joinCodeParamName = "join_code";
        var hasJoinCode = qrCode.Contains(joinCodeParamName);
        string joinCode;
        if (hasJoinCode && ParseParam(qrCode, joinCodeParamName, out joinCode))
        {
            specialEventJoinCode = joinCode;
            return true;
        }
        string friendCodeParamName = "friend_code";
        var hasFriendCode = qrCode.Contains(friendCodeParamName);
        string friendCode;
        if (hasFriendCode && ParseParam(qrCode, friendCodeParamName, out friendCode))
        {
            scannedFriendCode = friendCode;
            return true;
        }
        return false;
    }

    private bool ParseParam(string input, string paramName, out string valueString)
    {
        // Write the pattern.
        string pattern = string.Format("{0}=([^&=]*)", paramName);

        bool success = false;
        valueString = null;
        Regex r = new Regex(pattern);
        Match m = r.Match(input);
        // Group 1 holds the captured value.
        if (m.Success && m.Groups.Count >= 2)
        {
            success = true;
            valueString = m.Groups[1].Value;
        }

        return success;
    }

    private void UnrecognizedQRCodeMessage()
    {
        // The guard lets the message show once per raised flag, which is cleared below.
        if(!unrecognizedQRCode)
        {
            return;
        }
        var title = Translator.Instance.Token("scan_unrecognized_qr_code");
        var text = string.Empty;
        alreadyScannedPopup.Init(title, text);
        alreadyScannedPopup.Open();
        unrecognizedQRCode = false;
    }

    /// <summary>
    /// Success needs a task with no error, a non-empty event id, an event known locally and the
    /// info dialog shown. Any other outcome shows an error popup whose text depends on ErrReason.
    /// </summary>
    IEnumerator JoinSpecialEvent(string joinCode)
    {
        DataManager.JoinSpecialEvent joinTask = new DataManager.JoinSpecialEvent(joinCode);
        yield return joinTask.Run();
        bool error = true;
        var errorReason = joinTask.ErrReason;
        if (!joinTask.Error && !string.IsNullOrEmpty(joinTask.SpecialEventId))
        {
            SpecialEventInfo specialEventInfo = SpecialEventManager.Instance.FindSpecialEventById(joinTask.SpecialEventId);
            if (specialEventInfo != null)
            {   
                // open the special event screen in 'after join' mode
                SpecialEventInfoDialog listDialog = DialogManager.Instance.Show("SpecialEventInfoDialog") as SpecialEventInfoDialog;
                if (listDialog != null)
                {
                    error = false;
                    // Scanning is shut down only on the success path.
                    OnSuccessfulQRScan();
                    listDialog.Setup(specialEventInfo, true);                    
                }
            }
        }
        if (error)
        {
            var title = Translator.Instance.Token("special_event_join_error");
            var text = Translator.Instance.Token("special_event_join_error_generic");
            if (errorReason == DataManager.JoinSpecialEvent.ErrorReason.ALREADY_JOINED)
            {
                text = Translator.Instance.Token("special_event_join_error_already_joined");
            }
            else if (errorReason == DataManager.JoinSpecialEvent.ErrorReason.SPECIAL_EVENT_ENDED)
            {
                text = Translator.Instance.Token("special_event_join_error_event_ended");
            }
            alreadyScannedPopup.Init(title, text);
            alreadyScannedPopup.Open();
            yield break;
        }
    }

    /// <summary>
    /// Finishes scanning, moves to the intro state and opens the friends list with the scanned code
    /// as the username and its readable form for display. It completes in one step.
    /// </summary>
    IEnumerator DoFriendRequest(string friendCode)
    {
        OnSuccessfulQRScan();
        var friendUserName = friendCode;
        Friend newFriend = new Friend();
        newFriend.UserName = friendCode;
        var readableName = newFriend.GetReadableName();
        GameStateManager.Instance.SwitchToState(BaseState.StateType.INTRO);
        FriendsListDialog listDialog = DialogManager.Instance.Show("FriendsListDialog") as FriendsListDialog;
        if (listDialog != null)
        {
            listDialog.AddFriendPanel.Open();
            listDialog.AddFriendPanel.AddFriendDirect(readableName, friendUserName);
        }
        yield break;
    }

    /// <summary>
    /// Ends the QR loop and stops the camera, and shows the same found UI that ProcessId uses.
    /// </summary>
    private void OnSuccessfulQRScan()
    {
        // clean up and stop so we can do a callback
        qrCodeProcessing = false;
        quitQRThread = true;
        sweepLine.gameObject.SetActive(false);
        hexGrid.Lock();
        foundUI.SetActive(true);
        AudioManager.Instance.PlayCue("Audio/Cues/Scan_Success");
        scanningUI.SetActive(false);
        AmbientAudioManager.Instance.Stop(true);
        foundOverlay.SetActive(true);
        if (webCamTexture != null)
        {
            webCamTexture.Stop();
        }
    }

    private void OnApplicationQuit()
    {
        // Raises the flag so the background QR loop exits.
        quitQRThread = true;
    }

    private void OnDestroy()
    {
        // The thread holds no reference that keeps it going, so the loop is signalled to stop when
        // this object goes away.
        quitQRThread = true;
    }
}
