/*
 * Shows the saved user name, hides the panel when none is stored, and refreshes the label whenever
 * the stored name changes.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UserNamePanel : MonoBehaviour
{
    [SerializeField]
    UnityEngine.UI.Text userNameText;

    String _userName = String.Empty;

    public UserNamePanel()
    {
    }

    public void Init()
    {
        if (PlayerSaveDataManager.Instance.HasUserName())
        {
            SetUserName();
            this.gameObject.SetActive (true);
        } else
        {
            this.gameObject.SetActive (false);
        }
    }

    public void Update()
    {
        // This compares against the raw stored name rather than the label, because the label has
        // every '#' stripped.
        if(_userName != PlayerSaveDataManager.Instance.UserName)
        {
            SetUserName();
        }
    }

    private void SetUserName()
    {
        userNameText.text = PlayerSaveDataManager.Instance.UserName.Replace("#", string.Empty);
        _userName = PlayerSaveDataManager.Instance.UserName;
    }
}
