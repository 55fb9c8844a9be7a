/*
 * Shows the saved profile icon and name together with a QR code, and lets the player go on to
 * profile editing or enlarge the QR code. Enter fills the view from PlayerSaveDataManager and
 * BeymasterManager. InitQRCode then uses ZXing to encode the network user name into a 256 by 256
 * texture, and the one sprite made from it feeds both the small and the large image. Every button
 * ends in Close, which hides the dialog by its type name.
 */
using UnityEngine;
using ZXing;
using ZXing.QrCode;
using UnityEngine.UI;

public class PlayerProfileSummaryDialog : DialogController
{
    [SerializeField]
    public OverlayPanelController2 OverlayPanel;

    [SerializeField]
    public ProfileIconController ProfileIcon;

    [SerializeField]
    public Text BladerNameText;

    [SerializeField]
    public Image QRImage;

    [SerializeField]
    public Image QRLargeImage;

    [SerializeField]
    public GameObject QRLargeObject;

    /// <summary>
    /// Backing texture for the shared QR sprite. A new texture is created on every Enter.
    /// </summary>
    Texture2D _qrTexture;

    public override void Enter()
    {
        base.Enter();

        ProfileIcon.Init(PlayerSaveDataManager.Instance.ProfileIcon, PlayerSaveDataManager.Instance.ProfileIconColor,
            BeymasterManager.Instance.Level);

        BladerNameText.text = PlayerSaveDataManager.Instance.UserName;

        InitQRCode();

        OverlayPanel.Open();

        Entered();
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);

        Exited();
    }

    void InitQRCode()
    {
        var width = 256;
        var height = 256;

        _qrTexture = new Texture2D(width, height, TextureFormat.RGB24, false);

        var stringForEncoding = string.Format("friend_code={0}", PlayerSaveDataManager.Instance.NetworkUserName);
        var encoded = EncodeQR(stringForEncoding, width, height);
        // SetPixels32 needs one pixel per texel, which is 256 × 256 = 65536 here. Apply then
        // uploads the pixels so that the sprite shows them.
        _qrTexture.SetPixels32(encoded);
        _qrTexture.Apply();

        // The sprite covers the whole texture, with its pivot at the bottom-left corner.
        var qrSprite = Sprite.Create(_qrTexture, new Rect(0, 0, width, height), Vector2.zero);
        QRImage.sprite = qrSprite;
        QRLargeImage.sprite = qrSprite;

        QRLargeObject.SetActive(false);
    }

    public void OnEditButtonClicked()
    {
        // Already in the profile editing state, so the dialog only closes and returns to it
        // instead of entering that state again.
        if (GameStateManager.Instance.GetCurrentState() is PlayerProfileState)
        {
            Close();
            return;
        }

        GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.PLAYER_PROFILE);
        Close();
    }

    public void OnQRClicked()
    {
        QRLargeObject.SetActive(true);
    }

    public void OnQRLargeClicked()
    {
        QRLargeObject.SetActive(false);
    }

    public void OnBackButtonClicked()
    {
        Close();
    }

    void Close()
    {
        DialogManager.Instance.Hide(this.GetType().Name, null);
    }

    Color32[] EncodeQR(string textForEncoding, int width, int height)
    {
        // The Width and Height options set the size of the Color32 array that Write returns, and
        // they match the texture made in InitQRCode.
        var writer = new BarcodeWriter
        {
            Format = BarcodeFormat.QR_CODE,
            Options = new QrCodeEncodingOptions
            {
                Height = height,
                Width = width
            }
        };
        return writer.Write(textForEncoding);
    }
}
