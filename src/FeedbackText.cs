/*
 * Shows a text value as an Effect and kills itself about 1.05 seconds after each initialization.
 */
using UnityEngine;
using UnityEngine.UI;

public class FeedbackText : Effect
{
    public Text numberValue;

    private float time;

    public FeedbackText()
    {
    }

    public void SetNumberValue(string value)
    {
        if(numberValue.text != null)
        {
            numberValue.text = value;
        }
    }

    protected override void OnInitialized()
    {
        base.OnInitialized();

        time = 0;
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();

        // Time stops accumulating once it passes 1.05, so Kill runs only once per initialization.
        // OnInitialized resets it to 0.
        if(time < 1.05f)
        {
            time += Time.deltaTime;
            if(time > 1.05f)
            {
                Kill();
            }
        }
    }
}
