/*
 * Checks the videos screen against a playlist set on the game server's state. It covers listing
 * the served videos, opening one through Handheld, paying coins once for a video watched past half
 * its length, and going back before the list arrives. Serve replaces the playlists before each
 * game starts. OpenVideos waits in real time for the first grid cell. Watch taps the focused cell
 * and sleeps in real time before running frames, so time actually passes while the video counts as
 * playing.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class VideoTests
    {
        /// <summary>The video service's one playlist: ids and lengths in seconds.</summary>
        static void Serve(params object[] videos)
        {
            GameServer.GameServerState state = GameRun.Server.State;
            lock (state)
                state.Playlists.Clear();
            // Arguments come in pairs of id then length, so ("vid-a", 120, "vid-b", 90) adds two
            // videos. An odd count fails at videos[i + 1], and a wrong type fails the casts. Each
            // video gets the title "Video " plus its id and a blank 320×180 PNG thumbnail.
            for (int i = 0; i < videos.Length; i += 2)
                state.AddVideo("", (string)videos[i], "Video " + videos[i], (int)videos[i + 1], new Texture2D(320, 180).EncodeToPNG());
        }

        /// <summary>Runs frames until the condition holds, for at most ten seconds: the video service
        /// answers in real time (lists, thumbnails), not in frames.</summary>
        static bool Served(GameRun game, System.Func<bool> condition)
        {
            System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
            while (!condition() && watch.Elapsed.TotalSeconds < 10)
            {
                game.Frames(1);
                System.Threading.Thread.Sleep(1);
            }
            // Checked once more after the loop, so a condition that became true on the last frame
            // still passes.
            return condition();
        }

        static VideosDialog OpenVideos(GameRun game)
        {
            game.Dialog<IntroDialog>("Intro").OnVideosClick();
            Assert.True(game.RunUntil(() => game.StateType == BaseState.StateType.VIDEOS));
            VideosDialog dialog = game.Dialog<VideosDialog>("VideosDialog");
            // The grid has a focused cell only after the list has come back from the service.
            Assert.True(Served(game, () => dialog.VideoGrid.FocusCell != null));
            return dialog;
        }

        /// <summary>Taps the focused video and watches it for the given real time.</summary>
        static void Watch(GameRun game, VideosDialog dialog, int milliseconds)
        {
            dialog.VideoGrid.FocusCell.GetComponent<VideoThumbController>().OnClick();
            // Callers clear Handheld.LastMovie first, so this waits for the new playback rather
            // than an earlier one.
            Assert.True(game.RunUntil(() => Handheld.LastMovie != null, 600));
            System.Threading.Thread.Sleep(milliseconds);
            // The 90 frames give the game time to handle the end of playback before the caller
            // checks coins.
            game.Frames(90);
        }

        [Fact]
        public void TheVideosScreenListsTheServersPlaylistAndPlaysOne()
        {
            Serve("vid-a", 120, "vid-b", 90);
            using (GameRun game = new GameRun())
            {
                VideosDialog dialog = OpenVideos(game);
                int coins = PlayerSaveDataManager.Instance.GetNumPoints();
                Handheld.LastMovie = null;
                Assert.Equal(new[] { "vid-a", "vid-b" }, VideoManager.Instance.VideoIds);
                VideoThumbController thumb = dialog.VideoGrid.FocusCell.GetComponent<VideoThumbController>();
                // The title is shown upper-cased, so "Video vid-a" becomes "VIDEO VID-A".
                Assert.Equal("VIDEO VID-A", thumb.TitleText.text);
                thumb.OnClick();
                Assert.True(game.RunUntil(() => Handheld.LastMovie != null, 600));
                // Playback opens the watch URL with the video id appended.
                Assert.Equal(VideoManager.YOUTUBE_WATCH_URL + "vid-a", Handheld.LastMovie);
                // Left at once: far less than half of its two minutes watched, no coins.
                game.Frames(90);
                Assert.Equal(coins, PlayerSaveDataManager.Instance.GetNumPoints());
            }
        }
    
        [Fact]
        public void LeavingBeforeTheListArrivesGoesBackToTheIntro()
        {
            Serve("vid-a", 120);
            using (GameRun game = new GameRun())
            {
                // The service answers only once the player has left.
                lock (GameRun.Server.State)
                {
                    game.Dialog<IntroDialog>("Intro").OnVideosClick();
                    Assert.True(game.RunUntil(() => game.StateType == BaseState.StateType.VIDEOS));
                    game.Dialog<VideosDialog>("VideosDialog").OnBackClick();
                    Assert.True(game.RunUntil(() => game.StateType == BaseState.StateType.INTRO));
                }
            }
        }

        [Fact]
        public void AVideoWatchedPastHalfItsLengthPaysItsCoinsOnce()
        {
            // A one-second video: 700 ms of real time is past its half, so the first watch pays
            // 2500 coins and marks it watched, and the second watch pays nothing more.
            Serve("vid-short", 1);
            using (GameRun game = new GameRun())
            {
                VideosDialog dialog = OpenVideos(game);
                int coins = PlayerSaveDataManager.Instance.GetNumPoints();
                Handheld.LastMovie = null;
                Watch(game, dialog, 700);
                Assert.Equal(coins + 2500, PlayerSaveDataManager.Instance.GetNumPoints());
                Assert.True(PlayerSaveDataManager.Instance.HasPlayerWatchedVideo("vid-short"));
                Handheld.LastMovie = null;
                Watch(game, dialog, 700);
                Assert.Equal(coins + 2500, PlayerSaveDataManager.Instance.GetNumPoints());
            }
        }
    }
}
