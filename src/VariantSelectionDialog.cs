/*
 * Lets the player preview and pick a color variant for one part of the blade chosen in
 * ChooseBladesState. Enter uses Parameter to take the current top, middle or bottom part, builds a
 * spinning preview copy inside PartContainer and hooks the overlay's variant event. Each variant
 * change recolors only the preview and plays spin, scale and glow animations. OnSelectVariantClick
 * writes the last chosen variant to the real part and refreshes the blade room, while OnBackClick
 * closes without applying it. Exit tears the overlay down and unhooks the event.
 */
using UnityEngine;
using UnityEngine.UI;

public class VariantSelectionDialog : DialogController
{
    public OverlayPanelController2 Panel;
    public ColorSelectionOverlay Overlay;
    public RectTransform PartContainer;
    public GameObject PartGlowContainer;

    private GameObject bladePartObject;
    /// <summary>
    /// selectionPart is the component on the preview object and roomPart is the part in the current
    /// blade; variant changes touch only selectionPart until the selection is confirmed.
    /// </summary>
    private BladePart selectionPart;
    private BladePart roomPart;
    /// <summary>
    /// Starts as roomPart's variant, so selecting without changing anything reapplies the same
    /// variant.
    /// </summary>
    private int currentVariant;

    public override void Enter()
    {
        base.Enter();
        Panel.Open();
        
        // These casts assume the current game state is ChooseBladesState.
        var tempLayer = ((ChooseBladesState) GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentTop();
        var tempDisk = ((ChooseBladesState) GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentMiddle();
        var tempDriver = ((ChooseBladesState) GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentBottom();
        
        // Any Parameter other than the top or middle value falls through to the driver.
        if (Parameter == (int) BladeManager.BladePartType.TOP)
        {
            roomPart = tempLayer;
            BuildLayer(tempLayer);
        }
        else if (Parameter == (int) BladeManager.BladePartType.MIDDLE)
        {
            roomPart = tempDisk;
            BuildDisk(tempDisk);
        }
        else
        {
            roomPart = tempDriver;
            BuildDriver(tempDriver);
        }
        currentVariant = roomPart.GetCurrentVariant();
        // Paired with the unsubscribe in Exit, so repeated openings do not stack handlers.
        Overlay.OnVariantChange += OnVariantChange;
        Entered();
    }
    
    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        Overlay.Kill();
        Overlay.OnVariantChange -= OnVariantChange;
        Exited();
    }

    public void OnBackClick()
    {
        DialogManager.Instance.Hide("VariantSelectionDialog");
    }

    public void OnSelectVariantClick()
    {
        roomPart.SetVariant(currentVariant);
        BladeRoomModel.Instance.ChangeBlade();
        DialogManager.Instance.Hide("VariantSelectionDialog");
    }

    private void BuildLayer(BladeLayer bladeLayerPart)
    {
        var tempPart = BladeManager.Instance.GetBladeTopObj(bladeLayerPart.GetBladePartId());
        var layerPart = tempPart.GetComponent<BladeLayer>();
        var rotator = tempPart.AddComponent<Rotator>();
        rotator.Speed = 30;
        // Counter-spinning layers get the negated speed, so they turn the other way at the same
        // rate.
        if (layerPart.CounterSpin)
        {
            rotator.Speed = -30;
        }
        // Matching the container's layer, then parenting and resetting local scale and rotation,
        // puts the part in the container's space at unit scale.
        Utility.SetLayer(tempPart.transform, PartContainer.gameObject.layer);
        tempPart.transform.SetParent(PartContainer);
        tempPart.transform.localScale = Vector3.one;
        var offset = GetPartOffset(layerPart);
        tempPart.transform.localPosition = new Vector3(0,offset,0);
        tempPart.transform.localEulerAngles = new Vector3(0,0,0);
        PartContainer.anchoredPosition = new Vector2(0,20);
        Overlay.Init(layerPart, BladeManager.BladePartType.TOP);

        selectionPart = layerPart;
        bladePartObject = tempPart;
    }

    private void BuildDisk(BladeDisk bladeDiskPart)
    {
        var tempPart = BladeManager.Instance.GetBladeMiddleObj(bladeDiskPart.GetBladePartId());
        var diskPart = tempPart.GetComponent<BladeDisk>();
        var rotator = tempPart.AddComponent<Rotator>();
        rotator.Speed = 30;
        Utility.SetLayer(tempPart.transform, PartContainer.gameObject.layer);
        tempPart.transform.SetParent(PartContainer);
        tempPart.transform.localScale = Vector3.one;
        var offset = GetPartOffset(diskPart);
        tempPart.transform.localPosition = new Vector3(0,offset,0);
        tempPart.transform.localEulerAngles = new Vector3(0,0,0);
        PartContainer.anchoredPosition = new Vector2(0,20);
        Overlay.Init(diskPart,BladeManager.BladePartType.MIDDLE);

        selectionPart = diskPart;
        bladePartObject = tempPart;
    }

    private void BuildDriver(BladeDriver bladeDriverPart)
    {
        var tempPart = BladeManager.Instance.GetBladeBottomObj(bladeDriverPart.GetBladePartId());
        var driverPart = tempPart.GetComponent<BladeDriver>();
        var rotator = tempPart.AddComponent<Rotator>();
        rotator.Speed = 30;
        Utility.SetLayer(tempPart.transform, PartContainer.gameObject.layer);
        tempPart.transform.SetParent(PartContainer);
        tempPart.transform.localScale = Vector3.one;
        float offset = GetPartOffset(driverPart);
        tempPart.transform.localPosition = new Vector3(0,offset,0);
        tempPart.transform.localEulerAngles = new Vector3(0,0,0);
        // The driver preview sits lower than the top and middle previews, which both use a y of
        // 20.
        PartContainer.anchoredPosition = new Vector2(0,-10);
        Overlay.Init(driverPart, BladeManager.BladePartType.BOTTOM);

        selectionPart = driverPart;
        bladePartObject = tempPart;
    }

    private void OnVariantChange(BladeVariant variant)
    {
        var multiplier = 1f;
        // Counter-spinning layers get a -360 degree spin, so the flourish follows their rotation
        // direction.
        if (selectionPart is BladeLayer && ((BladeLayer) selectionPart).CounterSpin)
        {
            multiplier = -1;
        }
        
        currentVariant = variant.Id;
        selectionPart.SetVariant(variant.Id);
        // The spin to 360 degrees takes 0.75 seconds, and the scale pulse toward 500 uses an
        // over-and-back ease for 0.5 seconds.
        PartContainer.gameObject.AnimateRotationTo(new Vector3(PartContainer.localEulerAngles.x, 360f * multiplier, 0), 0.75f, EaseMode.Out,
            EaseType.Exponential, new Vector3(PartContainer.localEulerAngles.x,0,0));
        
        PartContainer.gameObject.AnimateScaleTo(new Vector3(500, 500, 500), 0.5f, EaseMode.Out, EaseType.OverAndBack, new Vector3(300, 300, 300));
        
        PartGlowContainer.AnimateAlphaTo(1, 1, EaseMode.Out, EaseType.Exponential, 0);
        PartGlowContainer.AnimateScaleTo(new Vector3(1f, 1f, 1f), 0.5f, EaseMode.Out, EaseType.Exponential, new Vector3(0.3f, 0.3f,0f));
    }

    /// <summary>
    /// Returns the local y that centers the part's bounds on the container origin, equal to -(top +
    /// bottom) / 2. For TopBound 4 and BottomBound 0, the height is 4 and the offset is -4 + 2 =
    /// -2.
    /// </summary>
    private float GetPartOffset(BladePart bladePart)
    {
        var top = bladePart.TopBound;
        var bottom = bladePart.BottomBound;
        var height = top - bottom;
        var offset = (-top) + (height / 2f);
        return offset;
    }
    
}
