using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;

#if UNITY_5
	using UnityEngine.Networking;
#endif

#if UNITY_5_3_PRO
	using UnityEngine.Networking;
#endif



public class VideoManager : MonoBehaviour
{
    public const string CHANNEL_ID = "YOUR_CHANNEL_ID";

    public const string PLAYLIST_ID = "YOUR_PLAYLIST_ID";

    public static string ADSLIST = string.Empty;

    public static readonly string YOUTUBE_API = System.Environment.GetEnvironmentVariable("GAME_VIDEO_URL") ?? "https://www.googleapis.com/youtube/v3";

    public const string YOUTUBE_WATCH_URL = "https://youtube.com/watch?v=";

    public const string PLAYLIST_REQUEST = "/playlists";

    public const string PLAYLIST_ITEMS_REQUEST = "/playlistItems";

    public const string VIDEO_REQUEST = "/videos";

    public const string API_KEY = "YOUR_YOUTUBE_API_KEY";

    public const int MAX_RESULTS = 30;

    public const string PLAYLIST_ENGLISH = "YOUR_PLAYLIST_ID_ENGLISH";
    public const string PLAYLIST_SPANISH_EUROPE = "YOUR_PLAYLIST_ID_SPANISH_EUROPE";
    public const string PLAYLIST_SPANISH_LATIN_AMERICA = "YOUR_PLAYLIST_ID_SPANISH_LATIN_AMERICA";
    public const string PLAYLIST_PORTUGUESE_BRAZILIAN = "YOUR_PLAYLIST_ID_PORTUGUESE_BRAZILIAN";
    public const string PLAYLIST_FRENCH = "YOUR_PLAYLIST_ID_FRENCH";
    public const string PLAYLIST_GERMAN = "YOUR_PLAYLIST_ID_GERMAN";

    public static bool mHasSynced = false;

    private List<YouTubePlaylistItem> mVideos;
    private List<string> mVideoIds;

    private List<YouTubePlaylistItem> mAds;
    private List<string> mAdIds;

    private bool mNewVideosAvailable;

    private string currentAdslist;
    private string currentPlaylist;

    private static VideoManager sInstance;

    private bool videosEnabled = true;

    private static Dictionary<string, string> _regionPlaylists = new Dictionary<string, string>();

    public enum YouTubePLaylists
    {
        English = 0,
        CastilianSpanish,
        BrazilianPortuguese,
        French,
        German,
        LatinAmericanSpanish

    }


    public enum PlayerRegion
    {
        Americas = 0,
        Europe,
        Asia,
        Africa

    }

    public static VideoManager Instance
    {
        get { return sInstance; }
    }


    public void Awake ()
    {
        sInstance = this;

        _regionPlaylists["en_US"] = "YOUR_ADS_PLAYLIST_ID_EN_US";
        _regionPlaylists["en_GB"] = "YOUR_ADS_PLAYLIST_ID_EN_GB";
        _regionPlaylists["de_DE"] = "YOUR_ADS_PLAYLIST_ID_DE_DE";
        _regionPlaylists["fr_FR"] = "YOUR_ADS_PLAYLIST_ID_FR_FR";
        _regionPlaylists["es_MX"] = "YOUR_ADS_PLAYLIST_ID_ES_MX";
        _regionPlaylists["en_AU"] = "YOUR_ADS_PLAYLIST_ID_EN_AU";
        _regionPlaylists["es_ES"] = "YOUR_ADS_PLAYLIST_ID_ES_ES";
        _regionPlaylists["it_IT"] = "YOUR_ADS_PLAYLIST_ID_IT_IT";
        _regionPlaylists["en_CA"] = "YOUR_ADS_PLAYLIST_ID_EN_CA";

        SetPlaylist();
    }

    public IEnumerator SyncVideos()
    {
        if (!videosEnabled)
        {
            yield break;
        }

        if (mHasSynced == true)
        {
            // A sync already started (the intro's) may still be loading: the caller waits for its lists.
            while (mAds == null)
            {
                yield return null;
            }
            yield break;
        }

        mHasSynced = true;

        //Build request url
        string playlistRequest = YOUTUBE_API;
        playlistRequest += PLAYLIST_ITEMS_REQUEST;
        playlistRequest += "?part=snippet,id";
        playlistRequest += "&playlistId=" + currentPlaylist;
        playlistRequest += "&key=" + API_KEY;
        playlistRequest += "&maxResults=" + MAX_RESULTS.ToString();
        playlistRequest += "&order=date";

        //Load and parse video list json text
        WWW playlist = new WWW(playlistRequest);
        yield return LoadPlaylistData(playlist);

        if (!string.IsNullOrEmpty(currentAdslist))
        {
            string adslistRequest = YOUTUBE_API;
            adslistRequest += PLAYLIST_ITEMS_REQUEST;
            adslistRequest += "?part=snippet,id";
            adslistRequest += "&playlistId=" + currentAdslist;
            adslistRequest += "&key=" + API_KEY;
            adslistRequest += "&maxResults=" + MAX_RESULTS.ToString();
            adslistRequest += "&order=date";

            WWW adslist = new WWW(adslistRequest);
            yield return LoadPlaylistData(adslist, true);
        }
        else
        {
            mAds = new List<YouTubePlaylistItem>();
            mAdIds = new List<string>();
        }

        SetPlaylist();

        PlayerSaveDataManager.Instance.LastVideosSync = DateTime.Now;
    }

    private void SetPlaylist()
    {
        var now = System.DateTime.UtcNow;
        var offset = System.DateTime.Now;
        var diff = now - offset;
        var hours = diff.TotalHours;

        if (!_regionPlaylists.TryGetValue(PreciseLocale.GetLanguageID(), out currentAdslist))
        {
            //If you can't find the region playlist specified, use the fallback
            currentAdslist = ADSLIST;
        }

        switch (Application.systemLanguage)
        {
            //English
            case SystemLanguage.English:
                currentPlaylist = VideoManager.PLAYLIST_ENGLISH;
                break;
            case SystemLanguage.Spanish:
                if (hours > 0)
                {
                    //Latin American countries
                    currentPlaylist = VideoManager.PLAYLIST_SPANISH_LATIN_AMERICA;
                }
                else
                {
                    //Spain and Andorra
                    currentPlaylist = VideoManager.PLAYLIST_SPANISH_EUROPE;
                }
                break;
            case SystemLanguage.Portuguese:
                currentPlaylist = VideoManager.PLAYLIST_PORTUGUESE_BRAZILIAN;
                break;
            case SystemLanguage.French:
                currentPlaylist = VideoManager.PLAYLIST_FRENCH;
                break;
            case SystemLanguage.German:
                currentPlaylist = VideoManager.PLAYLIST_GERMAN;
                break;
            default:
                videosEnabled = false;
                break;
        }
    }

    public bool VideosEnabled
    {
        get { return videosEnabled; }
    }

    public bool NewVideosAvailable
    {
        get { return mNewVideosAvailable; }
    }

    public int VideoCount
    {
        get { return mVideos.Count; }
    }

    public List<YouTubePlaylistItem> Videos
    {
        get { return mVideos; }
    }

    public List<string> VideoIds
    {
        get { return mVideoIds; }
    }

    public int AdCount
    {
        get { return mAds.Count; }
    }

    public List<YouTubePlaylistItem> Ads
    {
        get { return mAds; }
    }

    public List<string> AdIds
    {
        get { return mAdIds; }
    }

    private IEnumerator LoadPlaylistData(WWW request, bool ads = false)
    {
        yield return request;

        string playlistJsonText = request.text;
        YouTubePlaylist playlistData = null;
        if (string.IsNullOrEmpty(request.error) && !string.IsNullOrEmpty(playlistJsonText))
        {
            try { playlistData = JsonUtility.FromJson<YouTubePlaylist>(playlistJsonText); }
            catch (ArgumentException) { playlistData = null; }
        }

        if (playlistData == null)
        {
            //Request failed, allow a later sync attempt
            mHasSynced = false;
            if (ads)
            {
                mAds = new List<YouTubePlaylistItem>();
                mAdIds = new List<string>();
            }
            else
            {
                mVideos = new List<YouTubePlaylistItem>();
                mVideoIds = new List<string>();
            }
            yield break;
        }

        if (ads)
        {
            if (playlistData.items != null)
            {
                mAds = playlistData.items.ToList();
            }
            else
            {
                mAds = new List<YouTubePlaylistItem>();
            }

            mAdIds = new List<string>();

            //Extract the video ids so we can get the durations, etc.
            foreach (var video in mAds)
            {
                mAdIds.Add(video.VideoId);
            }

            //Load video details and await completion
            yield return SyncVideoDetails(mAdIds, mAds);

        }
        else
        {
            if (playlistData.items != null)
            {
                mVideos = playlistData.items.ToList();
            }
            else
            {
                mVideos = new List<YouTubePlaylistItem>();
            }


            mVideoIds = new List<string>();
            bool doSave = false;

            //Extract the video ids so we can get the durations, etc.
            foreach (var video in mVideos)
            {
                mVideoIds.Add(video.VideoId);

                //Do duplicate check
                if (!PlayerSaveDataManager.Instance.HasPlayerLoadedVideo(video.VideoId))
                {
                    PlayerSaveDataManager.Instance.FlagLoadedVideo(video.VideoId);
                    PlayerSaveDataManager.Instance.NewVideosAvailable = true;
                    doSave = true;
                }
            }

            if (doSave)
            {
                PlayerSaveDataManager.Instance.SavePlayerData(false);
            }

            //Load video details and await completion
            yield return SyncVideoDetails(mVideoIds,mVideos);
        }
    }

    private IEnumerator SyncVideoDetails(List<string> idList, List<YouTubePlaylistItem> videoList)
    {
        //Build video details request url
        string videosRequest = YOUTUBE_API;
        videosRequest += VIDEO_REQUEST;
        videosRequest += "?part=snippet,contentDetails";

        //Add video ids list to the query string
        string videoIds = string.Empty;

        for (int i = 0; i < idList.Count; i++)
        {
            videoIds += idList[i];
            videoIds += ",";
        }

        //String should end with a comma, get rid of that just in case
        if (videoIds.Length > 0)
        {
            videoIds = videoIds.Remove(videoIds.Length - 1, 1);
        }

        videosRequest += "&id=" + videoIds;

        videosRequest += "&key=" + API_KEY;

        //Do video details request
        WWW videos = new WWW(videosRequest);
        yield return videos;

        //Extract Json data
        string videoDataJsonText = videos.text;
        YouTubeVideoList videoItemList = null;
        if (string.IsNullOrEmpty(videos.error) && !string.IsNullOrEmpty(videoDataJsonText))
        {
            try { videoItemList = JsonUtility.FromJson<YouTubeVideoList>(videoDataJsonText); }
            catch (ArgumentException) { videoItemList = null; }
        }

        //Match up with video container to find max length
        if (videoItemList != null && videoItemList.items != null)
        {
            for (int i = 0; i < videoItemList.items.Length; i++)
            {
                for (int j = 0; j < videoList.Count; j++)
                {
                    if (videoList[j].VideoId == videoItemList.items[i].id)
                    {
                        videoList[j].SetVideoDetails(videoItemList.items[i]);
                    }
                }
            }
        }
    }
}
