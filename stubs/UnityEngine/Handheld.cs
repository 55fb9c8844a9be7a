// Stand-in for UnityEngine.Handheld: phone-only calls (playing a movie full screen is logged, nothing is shown).
namespace UnityEngine
{
    public enum FullScreenMovieControlMode
    {
        Full = 0,
        Minimal = 1,
        CancelOnInput = 2,
        Hidden = 3,
    }

    public enum FullScreenMovieScalingMode
    {
        None = 0,
        AspectFit = 1,
        AspectFill = 2,
        Fill = 3,
    }

    public class Handheld
    {
        public static bool PlayFullScreenMovie(string path) => PlayFullScreenMovie(path, Color.black, FullScreenMovieControlMode.Full, FullScreenMovieScalingMode.AspectFit);
        public static bool PlayFullScreenMovie(string path, Color bgColor) => PlayFullScreenMovie(path, bgColor, FullScreenMovieControlMode.Full, FullScreenMovieScalingMode.AspectFit);
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode) => PlayFullScreenMovie(path, bgColor, controlMode, FullScreenMovieScalingMode.AspectFit);

        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
        {
            Debug.Log("Handheld.PlayFullScreenMovie: " + path + " (" + controlMode + ", " + scalingMode + ")");
            LastMovie = path;
            return true;
        }

        /// <summary>The path of the movie played last (what the player would have watched; tests may clear it).</summary>
        public static string LastMovie { get; set; }

        public static void Vibrate()
        {
            Debug.Log("Handheld.Vibrate");
        }

        public static bool use32BitDisplayBuffer { get; set; } = true;
    }
}
