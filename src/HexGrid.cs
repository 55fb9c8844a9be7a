/*
 * Fills its UI transform with a staggered grid of translucent hexagon images, leaving a gap around
 * the middle, and blinks cells on and off at random. Reset builds the cells and gives each a
 * random lifetime. Update counts every cell's timer down, scales the cell in at the start of its
 * lifetime and out at the end, and flips its active state when the timer runs out. Lock lets cells
 * that are easing finish, then holds each cell in its current state until the next Reset.
 */
using System.Collections.Generic;
using UnityEngine;

public class HexGrid : MonoBehaviour {
  private bool locked;
  public float radius = 60f;
  public float padding = 5f;
  public int rows = 5;
  public int columns = 10;
  public float activePercent = 0.2f;
  public float changeTime = 20f;
  public Color color = new Color(79f / 255f, 152f / 255f, 251f / 255f, 0.25f);

  public float easeTime = 0.25f;

  public bool skipMiddle = true;

  private List<Hexagon> _cells = new List<Hexagon>();
  /// <summary>
  /// Holds (column, row) pairs that Reset leaves empty; pairs outside the grid never match.
  /// </summary>
  private HashSet<KeyValuePair<int, int>> skipOffsets = new HashSet<KeyValuePair<int, int>>();

  private void Start() {
    Reset();
  }

  public void Lock() {
    locked = true;
  }

  public void Reset() {
    locked = false;
    foreach (var cell in _cells) {
      Destroy(cell.gameObject);
    }
    skipOffsets.Clear();
    _cells.Clear();

    // Cell width is twice the radius and height is sqrt(3)/2 of that, a flat-topped hexagon:
    // radius 60 gives 120 by about 103.9. The padded sizes only set spacing.
    float fixedRadius = radius * 2;
    float fixedHeight = (Mathf.Sqrt(3) / 2) * fixedRadius;

    float fixedPaddingRadius = (radius + (padding / 2)) * 2;
    float fixedPaddingHeight = (Mathf.Sqrt(3) / 2) * fixedPaddingRadius;

    int midX = (columns / 2) - 1;
    int midY = rows / 2;
    if (skipMiddle) {
      Skip(midX, midY);
      Skip(midX, midY - 1);
      Skip(midX, midY + 1);
      Skip(midX + 1, midY - 1);
      Skip(midX + 1, midY + 1);

      Skip(midX, midY - 2);
      Skip(midX, midY + 2);

      Skip(midX, midY - 3);
      Skip(midX, midY + 3);
      Skip(midX + 1, midY - 3);
      Skip(midX + 1, midY + 3);

      Skip(midX, midY - 4);
      Skip(midX, midY + 4);

      Skip(midX - 1, midY);
      Skip(midX - 1, midY + 2);
      Skip(midX - 1, midY - 2);

      Skip(midX + 1, midY);
      Skip(midX + 1, midY + 2);
      Skip(midX + 1, midY - 2);
    }

    var sprite = Resources.Load<Sprite>("UI/Common/Hexagon");

    // Same-row cells sit 1.5 padded widths apart, and odd rows shift right by 0.75 and drop half a
    // padded height, so rows interlock. totalHeight is negative, so startY is positive and the
    // grid is centred: 5 rows run from about 108.25 down to -108.25.
    float totalWidth = (columns - 1) * fixedPaddingRadius * 1.5f;
    float totalHeight = (rows - 1) * -fixedPaddingHeight / 2;
    float startX = -totalWidth / 2;
    float startY = -totalHeight / 2;
    for (int row = 0; row < rows; row++) {
      float rowOffset = (row % 2) * 0.75f * fixedPaddingRadius;
      // Odd rows hold one fewer cell so both edges line up.
      var rowColumns = columns - (row % 2);
      for (int col = 0; col < rowColumns; col++) {
        if (ShouldSkip(col, row)) {
          continue;
        }

        var go = new GameObject("Cell_" + row + "_" + col);
        go.transform.SetParent(transform, false);
        var rect = go.AddComponent<RectTransform>();
        var image = go.AddComponent<UnityEngine.UI.Image>();
        image.sprite = sprite;
        image.color = color;
        go.AddComponent<CanvasGroup>();
        var hexagon = go.AddComponent<Hexagon>();
        hexagon.rectTransform = rect;
        rect.sizeDelta = new Vector2(fixedRadius, fixedHeight);
        rect.anchoredPosition = new Vector2(startX + (col * fixedPaddingRadius * 1.5f) + rowOffset, startY + row * -fixedPaddingHeight / 2);
        _cells.Add(hexagon);

        go.SetActive(Random.value <= activePercent);

        // Lifetimes scale by activePercent while shown and by its complement while hidden, so with
        // defaults a shown cell lasts up to 5.5 s and a hidden one up to 17.5 s.
        float mul = go.activeSelf ? activePercent : (1 - activePercent);
        hexagon.lifetime = 1f + easeTime * 2 + (changeTime * Random.value * mul);
        hexagon.timer = hexagon.lifetime;
      }
    }
  }

  void Skip(int x, int y) {
    skipOffsets.Add(new KeyValuePair<int, int>(x, y));
  }

  bool ShouldSkip(int x, int y) {
    return skipOffsets.Contains(new KeyValuePair<int, int>(x, y));
  }

  void ApplyState(Hexagon hexagon, float state) {
    // Ease-out curve: 0.5 becomes 0.75, so growth is fast at first and slows near full size.
    state = 1f - Mathf.Pow(1f - state, 2);
    hexagon.rectTransform.localScale = new Vector3(state, state, 0);
  }

  void Update() {
    foreach (var hexagon in _cells) {
      // While locked, only cells inside an ease keep their timers running.
      if (locked && !(hexagon.timer < easeTime) && !(hexagon.timer > hexagon.lifetime - easeTime)) { continue; }
      hexagon.timer -= Time.deltaTime; 
      if (hexagon.timer <= 0) {
        // Hidden cells still count down here, which is how they reappear.
        hexagon.gameObject.SetActive(!hexagon.gameObject.activeSelf);

        float mul = hexagon.gameObject.activeSelf ? activePercent : (1 - activePercent);
        hexagon.lifetime = 1f + easeTime * 2 + (changeTime * Random.value * mul);
        hexagon.timer = hexagon.lifetime;
      }
      else if (hexagon.timer < easeTime) {
        ApplyState(hexagon, hexagon.timer / easeTime);
      }
      else if (hexagon.timer > hexagon.lifetime - easeTime) {
        ApplyState(hexagon, (hexagon.lifetime - hexagon.timer) / easeTime);
      }
      else {
        ApplyState(hexagon, 1);
      }
    }
  }
}
