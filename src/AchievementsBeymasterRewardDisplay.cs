/*
 * Fills one Beymaster reward panel from a level unlock, or from the player's current Beymaster
 * rank when the unlock is null. Init hides all four sub-panels, stores the unlock, then fills and
 * shows the sub-panel that matches the unlock's type. The Load methods read the stored unlock's id
 * list and set headlines from translation tokens. Open and Close only toggle the whole object.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class AchievementsBeymasterRewardDisplay : MonoBehaviour
{
    public GameObject ArenaDisplay;
    public GameObject IconSetDisplay;
    public GameObject SkinDisplay;
    public GameObject BeymasterDisplay;

    public Text UnlockHeadlineText;
    public Text UnlockNameHeadline;
    public Text UnlockLevelText;

    //Different Unlock Types
    public Image ArenaImage;
    public Image[] Icons;
    public RawImage BladeImage;

    //Beymaster Reward
    public Image CompleteBacking;
    public Text Level;

    /// <summary>
    /// Set by Init and read by every Load method except LoadBeymaster; null selects the rank
    /// display.
    /// </summary>
    private BeymasterLevelUnlock unlock;

    public void Init(BeymasterLevelUnlock unlock)
    {
        this.unlock = unlock; //Could be null.

        // All four sub-panels are hidden first, so a panel reused for a different unlock does not
        // keep the previous one's sub-panel visible.
        ArenaDisplay.SetActive(false);
        IconSetDisplay.SetActive(false);
        SkinDisplay.SetActive(false);
        BeymasterDisplay.SetActive(false);

        if (unlock == null) //No unlock, so this is the Beymaster Rank.
        {
            BeymasterDisplay.SetActive(true);
            LoadBeymaster();
            return;
        }

        // Only set on the unlock path; on the rank path this text keeps whatever it held before.
        UnlockLevelText.text = unlock.UnlockLevel.ToString();

        // These are three separate checks, so a type that matches none of them leaves every
        // sub-panel hidden with only the level text set.
        if (unlock.UnlockType == BeymasterLevelUnlock.BeymasterUnlockType.Arena)
        {
            LoadArena();
            ArenaDisplay.SetActive(true);
        }

        if (unlock.UnlockType == BeymasterLevelUnlock.BeymasterUnlockType.IconSet)
        {
            LoadIconSet();
            IconSetDisplay.SetActive(true);
        }

        if (unlock.UnlockType == BeymasterLevelUnlock.BeymasterUnlockType.Skin)
        {
            LoadSkin();
            SkinDisplay.SetActive(true);
        }
    }

    public void Open()
    {
        gameObject.SetActive(true);
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Every arena desc is compared with the first unlock id; if none matches, the image and
    /// headlines keep their previous values. The id list needs at least one entry.
    /// </summary>
    void LoadArena()
    {
        foreach (ArenaDesc desc in ArenaManager.Instance.GetArenaDescs())
        {
            if (desc.Id == unlock.UnlockIdList[0])
            {
                Sprite ARENA_THUMBNAIL = Resources.Load<Sprite>("UI/ArenaIcons/Thumbs/" + desc.Thumbnail);
                ArenaImage.sprite = ARENA_THUMBNAIL;
                UnlockHeadlineText.text = Translator.Instance.Token("achievements_weekly_next_unlock");
                UnlockNameHeadline.text = Translator.Instance.Token("beymaster_unlock_arena");
            }
        }
    }

    void LoadIconSet()
    {
        UnlockHeadlineText.text = Translator.Instance.Token("achievements_weekly_next_unlock");
        UnlockNameHeadline.text = Translator.Instance.Token("beymaster_unlock_icon_set");

        // Icons are filled in parallel with the id list, so the Icons array must be at least as
        // long as the list; any extra Icons keep their old sprites.
        for (int i = 0; i < unlock.UnlockIdList.Count; i++)
        {
            int id = unlock.UnlockIdList[i];
            Icons[i].sprite = PlayerProfileModel.Instance.GetIconById(id);
        }
    }

    void LoadSkin()
    {
        UnlockHeadlineText.text = Translator.Instance.Token("achievements_weekly_next_unlock");
        UnlockNameHeadline.text = Translator.Instance.Token("beymaster_unlock_skin");

        BladeConfiguration bladeConfiguration = BladeManager.Instance.GetBladeConfiguration(unlock.UnlockIdList[0]);
        // The config's thumbnail is synced before it is loaded by the config's Id.
        BladeThumbManager.Instance.SyncConfigThumb(bladeConfiguration);
        BladeImage.texture = BladeThumbManager.Instance.LoadConfigThumb(bladeConfiguration.Id);
    }

    void LoadBeymaster()
    {
        // If the token resolves to "Level" and the Beymaster level is 7, the headline reads "Level
        // 7".
        UnlockHeadlineText.text = Translator.Instance.Token("common_level") + " " + BeymasterManager.Instance.Level.ToString();
        UnlockNameHeadline.text = BeymasterManager.Instance.GetBladerLevelName().ToUpper();

        CompleteBacking.color = PlayerSaveDataManager.Instance.PlayerProfile.IconColor;
    }
}
