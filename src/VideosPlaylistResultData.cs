using System;
using UnityEngine;

// Resource returned from watching YouTube API resource

/*
    * kind (string)
    * etag (etag)
    * nextPageToken (string)
    * prevPageToken (string)
    * pageInfo (object)
        * totalResults (integer)
        * resultsPerPage (integer)
    * items[] (list)
        * kind (string)
        * etag (etag)
        * id (string)
        * snippet (object)
            * publishedAt (datetime)
            * channelId (string)
            * title (string)
            * description (string)
            * thumbnails (object)
                * (key) – any string value (object)
                    * url (string)
                    * width (unsigned integer)
                    * height (unsigned integer)
            * channelTitle (string)
        * contentDetails (object)
            * itemCount (unsigned integer)
*/

[Serializable]
public class YouTubePlaylist
{
    /// <summary>
    /// Only the fields read here are declared; JsonUtility skips any other JSON keys.
    /// </summary>
    public YouTubePlaylistInfo pageInfo;
    public YouTubePlaylistItem[] items;

    public int VideoCount
    {
        get { return pageInfo.totalResults; }
    }
}

[Serializable]
public class YouTubePlaylistInfo
{
    public int totalResults;
}

[Serializable]
public class YouTubePlaylistItem
{
    public string id;
    public YouTubePlaylistItemDetails snippet;

    /// <summary>
    /// Stays null until SyncVideoDetails matches this item, so VideoDuration throws before then.
    /// </summary>
    private YouTubeVideoItem videoItem;

    public void SetVideoDetails(YouTubeVideoItem item)
    {
        videoItem = item;
    }

    public int VideoDuration()
    {
        return videoItem.contentDetails.GetDuration();
    }

    public string Title
    {
        get { return snippet.title; }
    }

    public YouTubeThumbnail OptimizedThumbnail
    {
        get
        {
            // Devices reporting more than 1000 MB of memory get the standard thumbnail; the rest
            // get the smaller medium one.
            if (SystemInfo.systemMemorySize > 1000)
            {
                return snippet.thumbnails.standard;
            }
            else
            {
                return snippet.thumbnails.medium;
            }
        }
    }

    public YouTubeThumbnail MediumThumbnail
    {
        get { return snippet.thumbnails.medium; }
    }

    public YouTubeThumbnail StandardThumbnail
    {
        get { return snippet.thumbnails.standard; }
    }

    public YouTubeThumbnail HighResThumbnail
    {
        get { return snippet.thumbnails.high; }
    }

    public YouTubeThumbnail MaxResThumbnail
    {
        get { return snippet.thumbnails.maxres; }
    }

    public string VideoId
    {
        // The video id lives in snippet.resourceId; id above is the playlist item id.
        get { return snippet.resourceId.videoId; }
    }
}

[Serializable]
public class YouTubePlaylistItemDetails
{
    public string channelId;
    public string title;
    public string description;
    public YouTubePlaylistThumbnailCollection thumbnails;
    public string channelTitle;
    public string playlistId;
    public YouTubeVideoDetails resourceId;
}

[Serializable]
public class YouTubePlaylistThumbnailCollection
{
    /// <summary>
    /// @ lets the C# keyword name match the JSON key "default".
    /// </summary>
    public YouTubeThumbnail @default;
    public YouTubeThumbnail medium;
    public YouTubeThumbnail high;
    public YouTubeThumbnail standard;
    public YouTubeThumbnail maxres;
}

[Serializable]
public class YouTubeThumbnail
{
    public string url;
    public int width;
    public int height;
}

[Serializable]
public class YouTubeVideoDetails
{
    public string videoId;
}
