/*
 * Holds timing and layout values for one hexagon; it has no behaviour of its own.
 */
using UnityEngine;

public class Hexagon : MonoBehaviour {
    public float timer;
    public float lifetime;
    public RectTransform rectTransform;
    public float activePercent = 0.2f;
    public float changeTime = 20f;
}
