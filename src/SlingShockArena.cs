/*
 * Plays the sling-shock cutscene for one blade. StartSequence records usage and launches the
 * RunSequence coroutine. That coroutine hides both battle blades, builds a stacked copy of the
 * blade's parts under the rotator with LoadSelrotor, and then steps through timed door,
 * roller-coaster and return scenes. Afterward it restores the blades and may restart the AI. The
 * _parts list is filled by LoadSelrotor and emptied only at the end of RunSequence. OnEnable
 * resets the scene objects to their idle state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SlingShockArena : MonoBehaviour 
{
    [SerializeField] private GameObject _doorScene;
    [SerializeField] private GameObject _door;
    [SerializeField] private RollerCoaster _rollerCoasterPrefab;

    [SerializeField] private GameObject _reEntry;
    [SerializeField] private GameObject _bladeScene;
    [SerializeField] private GameObject _bladeReturnScene;
    [SerializeField] private Transform _rotator;
    [SerializeField] private Transform _returnRotator;
    [SerializeField] private BarController _barController;
    [SerializeField] private Material _glassMaterial;
    [SerializeField] private GameObject _doorBurst;
    [SerializeField] private GameObject _opponentSlingShock;

    private RollerCoaster _rollerCoaster;
    private TimingManager.Token _token;
    /// <summary>
    /// Copied part transforms, shared between LoadSelrotor and the end of RunSequence, which
    /// destroys and clears them.
    /// </summary>
    private List<Transform> _parts = new List<Transform>();

    private void OnEnable()
    {
        _reEntry.SetActive(false);
        _doorScene.SetActive(false);
        _door.SetActive(true);
        _bladeScene.SetActive(false);
        _bladeReturnScene.SetActive(false);
        _opponentSlingShock.SetActive(false);
    }

    public void StartSequence(SelroTor selrotor)
    {
        MatchManager.Instance.RecordSlingShockUsage();
        if (selrotor == BladeManager.Instance.GetLocalBlade())
        {
            // Analytics are recorded only for the local player's blade, while match usage is
            // recorded for either blade.
            AnalyticsManager.Instance.RecordSlingShockUsage();
        }
        StartCoroutine(RunSequence(selrotor));
    }

    // Creates a duplicate of the passed in configuration.
    public void LoadSelrotor(SelroTor configuration)
    {
        for (int i = 0; i < _rotator.transform.childCount; i++)
        {
            Destroy(_rotator.transform.GetChild(i).gameObject);
        }

        BladeLayer blade = null;
        BladeDisk bladeDisk = null;
        BladeDriver bladeDriver = null;

        // Each part is first put on this arena's layer.
        int currentLayer = gameObject.layer;
        BladePartId partId = configuration.Top.GetBladePartId();
        partId.VariantId = configuration.Top.CurrentVariant;
        blade = BladeManager.Instance.GetBladeTopObj(partId).GetComponent<BladeLayer>();
        Utility.SetLayer(blade.transform, currentLayer);
        blade.transform.SetParent(_rotator, false);
        blade.gameObject.SetActive(true);
        _parts.Add(blade.transform);

        partId = configuration.Middle.GetBladePartId();
        partId.VariantId = configuration.Middle.CurrentVariant;
        bladeDisk = BladeManager.Instance.GetBladeMiddleObj(partId).GetComponent<BladeDisk>();
        Utility.SetLayer(bladeDisk.transform, currentLayer);
        bladeDisk.transform.SetParent(_rotator, false);
        bladeDisk.gameObject.SetActive(true);
        _parts.Add(bladeDisk.transform);

        partId = configuration.Bottom.GetBladePartId();
        partId.VariantId = configuration.Bottom.CurrentVariant;
        bladeDriver = BladeManager.Instance.GetBladeBottomObj(partId).GetComponent<BladeDriver>();
        Utility.SetLayer(bladeDriver.transform, currentLayer);
        bladeDriver.transform.SetParent(_rotator, false);
        bladeDriver.gameObject.SetActive(true);
        _parts.Add(bladeDriver.transform);

        // Bounds are scaled by each part's local Y scale so the stacking below works in the
        // rotator's space.
        float driverBottom = bladeDriver.BottomBound * bladeDriver.transform.localScale.y;
        float driverTop = bladeDriver.TopBound * bladeDriver.transform.localScale.y;
        float diskBottom = bladeDisk.BottomBound * bladeDisk.transform.localScale.y;
        float diskTop = bladeDisk.TopBound * bladeDisk.transform.localScale.y;
        float bladeBottom = blade.BottomBound * blade.transform.localScale.y;

        // Parts are stacked bottom to top as driver, disk, blade, each shifted so its bottom bound
        // sits at the running height. For example, a driver spanning -0.1 to 0.3 gets position 0.1
        // and raises the height to 0.4. A disk spanning -0.05 to 0.15 then gets 0.45 and raises it
        // to 0.6, and a blade with bottom -0.02 gets 0.62.
        float bladeHeight = 0.0f;
        float driverPos = bladeHeight - driverBottom;
        bladeHeight += driverTop - driverBottom;
        float diskPos = bladeHeight - diskBottom;
        bladeHeight += diskTop - diskBottom;
        float bladePos = bladeHeight - bladeBottom;

        blade.transform.localPosition = new Vector3(0.0f, bladePos, 0.0f);
        bladeDisk.transform.localPosition = new Vector3(0.0f, diskPos, 0.0f);
        bladeDriver.transform.localPosition = new Vector3(0.0f, driverPos, 0.0f);
        Utility.SetLayer(_rotator, _rotator.gameObject.layer);
    }

    private IEnumerator RunSequence(SelroTor selrotor)
    {
        BladeManager.Instance.GetLocalBlade().gameObject.SetActive(false);
        BladeManager.Instance.GetRemoteBlade().gameObject.SetActive(false);

        AudioManager.Instance.PlayCue("Audio/Cues/SlingShock_Cutscene");

        _opponentSlingShock.SetActive(false);
        _doorBurst.SetActive(false);

        _barController.ShowBars();
        LoadSelrotor(selrotor);

        _bladeScene.SetActive(false);
        // The token is held for the whole cutscene and disposed near the end.
        _token = TimingManager.Instance.ModifyTime(0.0f, float.MaxValue);
        _token.OverrideBackTransition = true;

        _doorScene.SetActive(true);
        // The opponent overlay appears only when the sequence belongs to the remote blade.
        if (selrotor != BladeManager.Instance.GetLocalBlade())
        {
            _opponentSlingShock.SetActive(true);
        }
        yield return new WaitForSeconds(3.15f);
        _bladeScene.SetActive(true);
        yield return new WaitForSeconds(0.4f);
        // The door is swapped for the burst effect for 0.15 seconds, then restored.
        _door.SetActive(false);
        _doorBurst.SetActive(true);
        
        yield return new WaitForSeconds(0.15f);
        _door.SetActive(true);
        _doorScene.SetActive(false);

        // The roller coaster is given five seconds before it is destroyed.
        _rollerCoaster = Instantiate(_rollerCoasterPrefab);
        _rollerCoaster.StartScene(selrotor, _glassMaterial);
        yield return new WaitForSeconds(5.0f);


        Destroy(_rollerCoaster.gameObject);
        _rollerCoaster = null;

        AudioManager.Instance.PlayCue("Audio/Cues/SlingShock_CutsceneExit");

        _door.SetActive(false);
        _bladeReturnScene.SetActive(true);
        _reEntry.SetActive(true);

        yield return new WaitForSeconds(0.25f);
        foreach (Transform part in _parts)
        {
            // Reparenting with worldPositionStays false keeps each part's stacked local position
            // under the return rotator.
            part.SetParent(_returnRotator, false);
        }
        yield return new WaitForSeconds(0.5f);


        _bladeReturnScene.SetActive(false);
        _door.SetActive(true);

        _token.Dispose();
        _token = null;

        _barController.HideBars();
        if (selrotor == BladeManager.Instance.GetLocalBlade())
        {
            DialogManager.Instance.GetDialog<BattleDialog>("BattleDialog").PlayAddSpiritEffect();
        }
        foreach (Transform part in _parts)
        {
            Destroy(part.gameObject);
        }
        _parts.Clear();

        BladeManager.Instance.GetLocalBlade().gameObject.SetActive(true);
        BladeManager.Instance.GetRemoteBlade().gameObject.SetActive(true);

        // The relaunch AI message is sent only by the server or in a non-multiplayer game.
        if (NetworkConnectionManager.Instance.IsServer() || !NetworkConnectionManager.Instance.IsMultiplayer())
        {
            SelroTor otherBlade = BladeManager.Instance.GetOtherBlade(selrotor);
            NetworkMessageManager.Instance.SendMessage(Message.StartAI, new StartAIScenarioMessage(selrotor.Id, otherBlade.Id, (int) AIScenario.AIScenarioType.RELAUNCH));
        }
    }
}
