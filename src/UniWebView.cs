/*
 * Declares web view orientations, transition edges with None first, and video formats.
 */
using UnityEngine;

public enum UniWebViewOrientation {
	Portrait,
	LandScape,
}

public enum UniWebViewTransitionEdge {
	None,
	Top,
	Left,
	Bottom,
	Right,
}

public enum VideoType
{
	Mobile,
	Flash,
	Mp4,
	WebM,
	Unknown
}
