using UnityEngine;

/// <summary>
/// This is a helper class with useful static utility.
/// </summary>
public class UniWebViewHelper {

	/// <summary>
	/// Screen height value for full screen rect. It is not the real Screen.height. This value will
	/// be calculated based on your device and orientation setting. Make sure you use this rather than
	/// Screen.height under full screen situation.
	/// </summary>
	public static int screenHeight {
		// Returns Screen.height unchanged, in pixels, following the current orientation.
		get { return Screen.height; }
	}

	/// <summary>
	/// Screen width value for full screen rect. It is not the real Screen.width. This value will
	/// be calculated based on your device and orientation setting. Make sure you use this rather than
	/// Screen.width under full screen situation.
	/// </summary>
	public static int screenWidth {
		// Returns Screen.width unchanged, in pixels.
		get { return Screen.width; }
	}

	/// <summary>
	/// Get the device's screen scale. On platforms which support retina, retina Screen.width and
	/// Screen.height are now mapping to a width and height in pixel, not point. For example, a 960x640 iPhone
	/// with retina will have a Screen.width of 960 instead of 480. Make sure the frame or alpha rect you used for
	/// UniWebView is for point, not pixels. Result of this method will feature your device's scale and the view you will
	/// assgin with this scale result is already in the scale of point.
	/// </summary>
	/// <remarks>
	/// UniWebView can detect and do scale calculation for you if 'Auto Resize Web Frame' turned on. You don't have to take
	/// care of the screen scale when using this feature. Only use this help method when you turned 'Auto Resize Web Frame'
	/// off and need to do calculation by yourself.
	/// </remarks>
	public static int screenScale {
		// With the scale fixed at 1, point sizes equal pixel sizes, so frames built from
		// screenWidth and screenHeight need no division.
		get {
			// Always return 1 for Android.
			return 1;
		}
	}

	/// <summary>
	/// Creates a valid URL for a local file in Android's StreamingAsset folder. This method is a handy method to get a URI for your local streaming asset
	/// resources. You cannot directly use file://xxx path in iOS when you need to load local file from StreamingAsset folder. This method gives you a cross
	/// platform way to load local files. Your local Html page may refers to a local resources (for example, a javascript file). In thie case, you still need to
	/// hardcode a file protocol for the referred file - "file:///android_asset/path/to/y/your.js", but you can load the Html using this UniWebViewHelper method. 
	/// The resource URLs in the Html will be turned to the combination of file URI scheme beginning at StreamingAsset in the implementation.
	/// </summary>
	/// <param name="path">The path under StreamingAsset of your local resource.</param>
	/// <returns>
	/// A valid file URL at "file:///android_asset/path".
	/// </returns>
	public static string streamingAssetURLForPath(string path) {
		return "file:///android_asset/" + path;
	}
}
