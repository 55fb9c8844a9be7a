using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

#if UNITY_EDITOR
using UnityEditor;
#endif

[ExecuteInEditMode]
public class Prompt : MonoBehaviour
{
	Image background;
    AnimatedText text;

	[Multiline]
    public string message = "MESSAGE TEXT";
    public Font font;
    public   int fontSize = 75;
    public FontStyle fontStyle = FontStyle.Normal;
    public float verticalPadding = 0.15f;
    public float horizontalPadding = 0.2f;

    public float animationTime = .5f;
    public float animationDelay = 0;
    public bool startImmediately = true;

    float? timer = null;

    string   lastMessage = null;
    float lastVerticalPadding;
    float lastHorizontalPadding;

    TextGenerator generator = null;
    List<float> characterPositions = new List<float>();
    List<float> characterBreakpoints = new List<float>();

    void OnEnable()
    {
        background = gameObject.FindOrAddHidden<Image>("Background");
        background.sprite = Resources.Load<Sprite>("UI/Common/PromptBG");
        background.rectTransform.pivot = new Vector2(0, 0.5f);

        text = gameObject.FindOrAddHidden<AnimatedText>("Text");
        text.color = new Color(202 / 255.0f, 234 / 255.0f, 1.0f, 1.0f);
        text.color = Color.white;
        text.alignment = TextAnchor.MiddleCenter;
        text.horizontalOverflow = HorizontalWrapMode.Overflow;
        text.verticalOverflow = VerticalWrapMode.Overflow;

        if (startImmediately)
            StartAnimating();
        else
            SetAnimationRatio(0);

        ResizeBounds();
    }

    void Start ()
	{
		background = gameObject.FindHidden<Image>("Background");
		text = gameObject.FindHidden<AnimatedText>("Text");
	}

    void ResizeBounds()
    {
        lastMessage = message;
        text.text = message ?? string.Empty;

        if (font != null)
            text.font = font;
        text.fontSize = fontSize;
        text.fontStyle = fontStyle;

        lastVerticalPadding = verticalPadding;
        lastHorizontalPadding = horizontalPadding;

        characterPositions.Clear();
        characterBreakpoints.Clear();

        if (string.IsNullOrEmpty(text.text))
            background.rectTransform.sizeDelta = Vector2.zero;
        else
        {
            if (generator == null)
                generator = new TextGenerator();

            var settings = text.GetGenerationSettings(Vector2.zero);
            settings.scaleFactor = 1;
            generator.Populate(text.text, settings);
            generator.Invalidate();
            float min_x = float.MaxValue;
            float min_y = float.MaxValue;
            float max_x = float.MinValue;
            float max_y = float.MinValue;
            foreach (var vert in generator.verts)
            {
                min_x = Mathf.Min(vert.position.x, min_x);
                min_y = Mathf.Min(vert.position.y, min_y);
                max_x = Mathf.Max(vert.position.x, max_x);
                max_y = Mathf.Max(vert.position.y, max_y);
            }
            float width = max_x - min_x;
            float height = max_y - min_y;
            float horizontalPaddingAmount = horizontalPadding * text.fontSize;
            float verticalPaddingAmount = verticalPadding * text.fontSize;

            float center_x = (min_x + max_x) / 2;
            float center_y = (min_y + max_y) / 2;

            background.rectTransform.sizeDelta = new Vector2(width + 2f * horizontalPaddingAmount, height + 2f * verticalPaddingAmount);
            background.rectTransform.anchoredPosition = new Vector2(-center_x - background.rectTransform.sizeDelta.x / 2, center_y);
            
            float background_left = background.rectTransform.anchoredPosition.x;
            float background_width = background.rectTransform.sizeDelta.x;
            for (int i = 0; i < message.Length; i++)
            {
                var corner1 = generator.verts[i * 4 + 1];
                float x1 = corner1.position.x - background_left - 1;
                characterPositions.Add(x1 / background_width);
                characterBreakpoints.Add((x1 + horizontalPaddingAmount - 1) / background_width);
            }
        }
    }

    public void StartAnimating()
    {
        timer = 0;
        SetAnimationRatio(0);
    }

    void SetAnimationRatio(float ratio)
    {
        if (Application.isEditor && !Application.isPlaying)
        {
            return;
        }

        var scale = EasingFunctions.QuadraticEaseInOut(ratio);
        background.rectTransform.localScale = new Vector3(scale, 1, 1);

        if (timer.HasValue && timer.Value > animationTime + animationDelay)
            timer = null;

        int charactersToShow = characterPositions.Count;
        for (int i = 0; i < characterPositions.Count; i++)
            if (scale < characterBreakpoints[i])
            {
                charactersToShow = i;
                break;
            }
        
        text.SetMaxCharacters(charactersToShow);
    }

    void Update()
    {
        if (message != lastMessage ||
           (font != null && font != text.font) ||
            fontSize != text.fontSize ||
            fontStyle != text.fontStyle ||
            lastVerticalPadding != verticalPadding || 
            lastHorizontalPadding != horizontalPadding)
            ResizeBounds();

        if (timer != null)
        {
            timer += Time.deltaTime;
            float ratio = Mathf.Clamp01((timer.Value - animationDelay) / animationTime);
            SetAnimationRatio(ratio);
        }
    }
}
