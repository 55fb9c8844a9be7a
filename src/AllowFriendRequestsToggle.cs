/*
 * Mirrors the saved AcceptsInvites flag as a toggle icon: Init reads the flag, OnClick flips the
 * local copy, the icon and the stored flag together, and Save writes player data only after at
 * least one click.
 */
using UnityEngine;

public class AllowFriendRequestsToggle : MonoBehaviour
{
    public GameObject SelectedIcon;

    private bool doSave;

    private bool doesAcceptRequests = true;

    public void Init()
    {
        if (PlayerSaveDataManager.Instance.AcceptsInvites)
        {
            this.doesAcceptRequests = true;
            this.SelectedIcon.SetActive(true);
        }
        else
        {
            this.doesAcceptRequests = false;
            this.SelectedIcon.SetActive(false);
        }
    }

    public void Save()
    {
        if (this.doSave)
        {
            PlayerSaveDataManager.Instance.SavePlayerData(true);
        }
    }

    public void OnClick()
    {
        if (this.doesAcceptRequests)
        {
            this.doesAcceptRequests = false;
            this.SelectedIcon.SetActive(false);
            PlayerSaveDataManager.Instance.AcceptsInvites = false;
        }
        else
        {
            this.doesAcceptRequests = true;
            this.SelectedIcon.SetActive(true);
            PlayerSaveDataManager.Instance.AcceptsInvites = true;
        }
        // Marks the data dirty; two clicks that restore the original value still cause a save.
        this.doSave = true;
    }
}
