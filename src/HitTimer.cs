/*
 * Runs one timing challenge: after Delay seconds an indicator shrinks from MaxScale toward normal
 * size while fading in over TotalTime, and Click scores how close to that moment it came. The
 * score is the milliseconds left until TotalTime and is negative when late; being more than 100 ms
 * late clicks automatically. Reset returns to the Active display for another try.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class HitTimer : MonoBehaviour {
  public event EventHandler Done;

  private bool clicked;
  private float time;
  private float wait;

  public Image Indicator;
  public Text Feedback;
  public GameObject Active;
  public GameObject Success;
  public GameObject Fail;

  public float Delay;
  public float MaxScale = 8f;
  public float TotalTime = 2.5f;
  public float ScaleSpeed = 2f;
  public float OpacitySpeed = 3f;

  private void Start() {
    Reset();
  }

  void Update() {
    // The frame that reaches Delay still returns, so timing starts on the next frame.
    if (wait < Delay) {
      wait += Time.deltaTime;
      return;
    }
    if (!clicked) {
      time += Time.deltaTime;
      float percentExponential = Mathf.Pow(time / TotalTime, ScaleSpeed);
      percentExponential = Mathf.Min(1f, percentExponential);
      // With defaults, 1.25 s in gives 0.25 and a scale of 0.75 × 7 + 1 = 6.25; from TotalTime on
      // the scale stays 1.
      float newScale = (1 - percentExponential) * (MaxScale - 1) + 1;
      Indicator.transform.localScale = new Vector3(newScale, newScale, newScale);

      float opacity = Mathf.Min(1f, percentExponential);
      opacity = Mathf.Pow(opacity, OpacitySpeed);
      Color indicatorColor = Indicator.color;
      Indicator.color = new Color(indicatorColor.r, indicatorColor.g, indicatorColor.b, opacity);

      if (GetRawScore() < -100) {
        Click();
      }
    }
  }

  public int GetRawScore() { return (int)((TotalTime - time) * 1000); }

  public void SetOpacity(float value) {
    Color indicatorColor = Indicator.color;
    Indicator.color = new Color(indicatorColor.r, indicatorColor.g, indicatorColor.b, value);
  }

  public void Click() {
    if (!clicked) {
      clicked = true;
      SetOpacity(0);

      // Done fires before the score is shown and the result display is chosen.
      if (Done != null) {
        Done(this, EventArgs.Empty);
      }

      int rawScore = GetRawScore();

      if (Feedback != null) {
        Feedback.text = "" + rawScore.ToString();
      }

      // Counts as a hit only from 74 ms early to 49 ms late.
      if (rawScore < 75 && rawScore > -50) {
        SetActive(Success);
      }
      else {
        SetActive(Fail);
      }
    }
  }

  public void SetActive(GameObject activeObject) {
    // Shows only the object passed in and hides whichever of the other two are assigned.
    if (Active != null) {
      Active.SetActive(Active == activeObject);
    }

    if (Success != null) {
      Success.SetActive(Success == activeObject);
    }

    if (Fail != null) {
      Fail.SetActive(Fail == activeObject);
    }
  }

  public bool IsDone() {
    return clicked;
  }

  public void Reset() {
    clicked = false;
    time = 0;
    wait = 0;
    SetOpacity(0);

    if (Feedback != null) {
      Feedback.text = string.Empty;
    }

    SetActive(Active);
  }
}
