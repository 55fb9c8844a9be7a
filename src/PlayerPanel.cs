/*
 * Header panel showing the player's icon, the name with level title, the coin count and a level
 * progress meter. Awake reads saved data and starts the meter filling from zero. When no profile
 * icon is saved (-1), Awake does nothing, and OnEnable then skips subscribing. Three tweens drive
 * the meter: fillTween moves between progress values, levelUpTween fills it to full on a level-up,
 * and dischargeTween empties it before a delayed refill to the new progress. levelingUp stops
 * point updates from restarting fillTween until that sequence ends.
 */
using UnityEngine;
using UnityEngine.UI;


public class PlayerPanel : MonoBehaviour
{
    public ProfileIconController ProfileIcon;
    public Text UserNameText;
    public Text CoinsText;
    public RectTransform MeterFillRect;
    public GameObject StoreButton;
    public GameObject CoinPanelContainer;

    public GameObject CoinIconFX;

    /// <summary>
    /// Last recorded level progress, used as the meter fraction and as the start point of the next
    /// fill tween.
    /// </summary>
    private float currLevelProgress;
    private BasicTween fillTween;
    private BasicTween levelUpTween;
    private BasicTween dischargeTween;
    private int currCoins;
    private bool levelingUp;
    private bool initialized;

    public void Awake()
    {
        if (PlayerSaveDataManager.Instance.ProfileIcon == -1)
        {
            return;
        }

        ProfileIcon.Init(PlayerSaveDataManager.Instance.ProfileIcon, PlayerSaveDataManager.Instance.ProfileIconColor, BeymasterManager.Instance.Level);

        UserNameText.text = PlayerSaveDataManager.Instance.UserName + " • " + BeymasterManager.Instance.GetBladerLevelName();

        CoinsText.text = PlayerSaveDataManager.Instance.GetNumPoints().ToString("#,##0");
        currCoins = PlayerSaveDataManager.Instance.GetNumPoints();

        CoinIconFX.SetActive(false);

        currLevelProgress = BeymasterManager.Instance.GetLevelProgress();
        fillTween = new BasicTween(0, currLevelProgress, 0.5f, Ease.ExpoEaseOut, 0);

        initialized = true;
    }

    // Awake runs first, so a panel that set itself up subscribes on every enable, matching OnDisable.
    public void OnEnable()
    {
        if (!initialized)
        {
            return;
        }

        BeymasterManager.Instance.OnBeymasterLevelUp += OnLevelUp;
        BeymasterManager.Instance.OnCollectBeymasterPoints += OnCollectBeymasterPoints;
    }

    public void UpdateName()
    {
        UserNameText.text = PlayerSaveDataManager.Instance.UserName + " • " + BeymasterManager.Instance.GetBladerLevelName();
    }

    /// <summary>
    /// Unsubscribes even when OnEnable skipped subscribing, because removing a handler that was
    /// never added has no effect.
    /// </summary>
    public void OnDisable()
    {
        BeymasterManager.Instance.OnBeymasterLevelUp -= OnLevelUp;
        BeymasterManager.Instance.OnCollectBeymasterPoints -= OnCollectBeymasterPoints;
    }

    public void OnStoreButtonClick()
    {
        GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.STORE);
    }

    private bool _storeButtonEnabled = true;
    public bool StoreButtonEnabled
    {
        get { return _storeButtonEnabled; }
        set
        {
            StoreButton.SetActive(value);
            _storeButtonEnabled = value;
        }
    }

    public void OnCollectBeymasterPoints(int points)
    {
        // During a level-up the fill tween is not restarted, but progress is still recorded, so
        // the refill after the discharge reaches the latest value.
        if (!levelingUp)
        {
            fillTween = new BasicTween(currLevelProgress, BeymasterManager.Instance.GetLevelProgress(), 0.5f, Ease.ExpoEaseOut, 0);
        }

        currLevelProgress = BeymasterManager.Instance.GetLevelProgress();
    }

    public void SetCoins(int value)
    {
        if (value == currCoins)
        {
            return;
        }

        // Turning the effect off and then on restarts it for each gain; a drop in coins only hides
        // it.
        if (value > currCoins)
        {
            // refresh burst w/ earned coins
            CoinIconFX.SetActive(false);
            CoinIconFX.SetActive(true);
        }
        else // spending coins
        {
            CoinIconFX.SetActive(false);
        }

        // The container is disabled and re-enabled around the text change, so its enable handling
        // runs again on every change of value.
        CoinPanelContainer.SetActive(false);
        CoinsText.text = value.ToString("#,##0");
        CoinPanelContainer.SetActive(true);
        currCoins = value;
    }

    void OnLevelUp()
    {
        levelingUp = true;
        fillTween = null;
        // Dropping fillTween stops any fill in progress, and the meter then runs from the last
        // recorded progress to full.
        levelUpTween = new BasicTween(currLevelProgress, 1f, 0.5f, Ease.QuartEaseInOut, 0f);
    }

    public void Update()
    {
        if (fillTween != null)
        {
            // The value is read before Update, so the frame shows the previous step. On completion
            // the meter is set exactly to the target.
            SetMeterFill(fillTween.value);

            fillTween.Update();

            if (fillTween.IsComplete)
            {
                SetMeterFill(fillTween.to);
                fillTween = null;
            }
        }

        if (levelUpTween != null)
        {
            SetMeterFill(levelUpTween.value);
            levelUpTween.Update();

            if (levelUpTween.IsComplete)
            {
                SetMeterFill(levelUpTween.to);
                OnLevelUpComplete();
                levelUpTween = null;
            }
        }

        // A discharge started by the level-up block above begins in this same frame.
        if (dischargeTween != null)
        {
            SetMeterFill(dischargeTween.value);
            dischargeTween.Update();

            if (dischargeTween.IsComplete)
            {
                SetMeterFill(dischargeTween.to);
                dischargeTween = null;
                // Refills from empty to the progress recorded after the level-up, with a 0.2
                // delay. Clearing levelingUp lets collected points drive the meter again.
                fillTween = new BasicTween(0, currLevelProgress, 0.5f, Ease.ExpoEaseOut, 0.2f);
                levelingUp = false;
            }
        }
    }

    void SetMeterFill(float perc)
    {
        // Slides the fill rect from x = 180 at zero progress to 0 at full progress; for example,
        // 0.25 gives 135. Mathf.Lerp clamps perc to 0 to 1.
        MeterFillRect.anchoredPosition = new Vector2(Mathf.Lerp(180, 0, perc), 0);
    }

    void OnLevelUpComplete()
    {
        UserNameText.text = PlayerSaveDataManager.Instance.UserName + " • " + BeymasterManager.Instance.GetBladerLevelName();
        currLevelProgress = BeymasterManager.Instance.GetLevelProgress();
        ProfileIcon.RefreshLevel();

        dischargeTween = new BasicTween(1, 0, 0.5f, Ease.ExpoEaseOut, 0.2f);
    }
}
