/*
 * Shows the selected arena's name with a widening mask that reveals it, plus left/right arrows
 * that the lounge enables only when more than one arena can be chosen. Init sets the name and
 * re-enables the object. UpdateArena swaps the name and hides it. Update watches the name's width
 * and starts a new reveal tween whenever the width changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class MultiplayerLoungeArenaSelect : MonoBehaviour
{
    [SerializeField] private GameObject leftArrow = null;
    [SerializeField] private GameObject rightArrow = null;
    
    [SerializeField] private GameObject headlineContainer = null;
    [SerializeField] private RectTransform arenaNameMaskRect = null;
    [SerializeField] private Text arenaName = null;
    [SerializeField] private CanvasGroup arenaNameCanvasGroup = null;
    
    private ArenaDesc currentArena = null;
    
    private BasicTween maskTween = null;
    /// <summary>
    /// Last width seen by Update. It starts at 0, so the first nonzero width starts a reveal;
    /// UpdateArena sets -1 so any real width counts as a change.
    /// </summary>
    private float currentArenaNameWidth = 0.0f;
    
    private bool _enabled = true;
    
    public void Init(ArenaDesc arenaDescription)
    {
        arenaName.text = arenaDescription.ArenaName.ToUpper();
        
        gameObject.SetActive(false);
        // Turning the object off and on makes OnEnable run again on its components, even if it was
        // already active.
        gameObject.SetActive(true);
        
        currentArena = arenaDescription;
    }
    
    public bool Enabled
    {
        get
        {
            return _enabled;
        }
        set
        {
            // Arrows follow the enabled state. MultiplayerLounge's NextArena and PrevArena read
            // Enabled and do nothing while it is false.
            leftArrow.SetActive(value);
            rightArrow.SetActive(value);
            _enabled = value;
        }
    }
    
    public void UpdateArena(ArenaDesc arenaDescription)
    {
        arenaName.text = string.Empty;
        // Hidden until the next Update, which sees a changed width and starts the reveal.
        arenaNameCanvasGroup.alpha = 0.0f;
        currentArenaNameWidth = -1.0f;
        
        arenaName.text = arenaDescription.ArenaName.ToUpper();
        
        currentArena = arenaDescription;
    }

    public void Update()
    {
        // The text rect's width is read every frame, so a change in the rendered name width is
        // what restarts the animation.
        float lNewWidth = arenaName.GetComponent<RectTransform>().sizeDelta.x;
        
        if (lNewWidth != currentArenaNameWidth)
        {
            currentArenaNameWidth = lNewWidth;
            // A new BasicTween is built from 0 and the width plus 10, for example 210 for a
            // 200-wide name. The mask is sized from its value at once and the name made visible
            // again.
            maskTween = new BasicTween(0.0f, currentArenaNameWidth + 10.0f, 0.5f, Ease.ExpoEaseOut, 0.1f);
            
            arenaNameMaskRect.sizeDelta = new Vector2(maskTween.value, 100.0f);
            arenaNameCanvasGroup.alpha = 1.0f;
        }
        
        if (maskTween != null)
        {
            float lValue = maskTween.Update();
            
            // Each frame the tween's current value sets the mask width, with the height fixed at
            // 100.
            arenaNameMaskRect.sizeDelta = new Vector2(lValue, 100.0f);
        }
    }
}
