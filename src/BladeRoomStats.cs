/*
 * Keeps six stat bars in the blade room in step with the model's current blade and slides them,
 * with a headline, in and out as one group. Init must run before Open, Close or Exit: it
 * subscribes to the model's blade-change event and, while _init is false, builds the list of stat
 * controllers and the list of slide panels that Open, Close and Exit walk. Each blade change
 * pushes the blade's six stat values to their bars. Exit unsubscribes and clears both flags so
 * that the next Init builds the lists again.
 */
using UnityEngine;
using System.Collections.Generic;

//
// Shows the current blade's stats in the BladeRoom
//

public class BladeRoomStats : MonoBehaviour
{
    [SerializeField]
    private GameObject headline;
    [SerializeField]
    private BladeRoomStatController attackStats;
    [SerializeField]
    private BladeRoomStatController burstStats;
    [SerializeField]
    private BladeRoomStatController defenseStats;
    [SerializeField]
    private BladeRoomStatController weightStats;
    [SerializeField]
    private BladeRoomStatController agilityStats;
    [SerializeField]
    private BladeRoomStatController staminaStats;
    [SerializeField]
    private BladeRoomTypeIconGroup icons;

    private SlidePanel headlineSlide;
    private BladeRoomModel model;
    private List<BladeRoomStatController> statControllers;
    private List<SlidePanel> slidePanels;
    private bool _open;
    private bool _init;

    public void Init()
    {
        model = BladeRoomModel.Instance;
        model.AddEventListener("bladeChange", OnBladeChange);

        if (_init)
            return;

        headline.AddComponent<SlidePanel>();
        headlineSlide = headline.GetComponent<SlidePanel>();
        headlineSlide.Init(0f, 613f, headline.transform.localPosition.y, headline.transform.localPosition.y);

        statControllers = new List<BladeRoomStatController>();
        statControllers.Add(attackStats);
        statControllers.Add(burstStats);
        statControllers.Add(defenseStats);
        statControllers.Add(weightStats);
        statControllers.Add(agilityStats);
        statControllers.Add(staminaStats);

        for (int c = 0; c < statControllers.Count; c++)
        {
            statControllers[c].Init();
        }

        // Headline first, then the six bars in this order; each panel's index sets its stagger in
        // Open and Close.
        slidePanels = new List<SlidePanel>();
        slidePanels.Add(headlineSlide);
        slidePanels.Add(attackStats.slideTween);
        slidePanels.Add(burstStats.slideTween);
        slidePanels.Add(defenseStats.slideTween);
        slidePanels.Add(weightStats.slideTween);
        slidePanels.Add(agilityStats.slideTween);
        slidePanels.Add(staminaStats.slideTween);

        _init = true;
    }

    public void Open(float fuse)
    {
        gameObject.SetActive(true);

        // A repeated Open while already open only re-activates the object and does not replay the
        // slide-in.
        if (_open)
            return;

        for (int a = 0; a < slidePanels.Count; a++)
        {
            // Each panel starts 0.05 after the one before it, offset by fuse: with fuse 0.2 the
            // headline starts at 0.2 and the stamina bar, index 6, at 0.5.
            slidePanels[a].Open(fuse + a * 0.05f, 0f);
        }

        _open = true;
        icons.gameObject.SetActive(true);
    }

    public void Close()
    {
        for (int a = 0; a < slidePanels.Count; a++)
        {
            slidePanels[a].Close(a * 0.05f, 0f, true);
            slidePanels[a].SnapClose();
        }

        _open = false;
        icons.gameObject.SetActive(false);
    }

    private void OnBladeChange()
    {
        attackStats.SetStat(model.CurrentBlade.stats.Attack);
        staminaStats.SetStat(model.CurrentBlade.stats.Stamina);
        defenseStats.SetStat(model.CurrentBlade.stats.Defense);
        weightStats.SetStat(model.CurrentBlade.stats.Weight);
        agilityStats.SetStat(model.CurrentBlade.stats.Agility);
        burstStats.SetStat(model.CurrentBlade.stats.Burst);
    }

    public void Exit()
    {
        // The listener is removed first so blade changes no longer reach bars that are being torn
        // down.
        model.RemoveEventListener("bladeChange", OnBladeChange);

        for (int a = 0; a < slidePanels.Count; a++)
        {
            slidePanels[a].Exit();
        }

        _open = false;
        // Clearing _init makes the next Init rebuild the lists instead of returning early.
        _init = false;
    }
}
