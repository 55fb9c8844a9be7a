using System;
using UnityEngine;

/*
HTTP request
GET https://www.googleapis.com/youtube/v3/videos

    Parameters
    Parameter name  Value   Description
    Optional parameters
    hl  string  The hl parameter indicates that the player should retrieve player controls (buttons, tooltips, prompts for keyboard controls) in a specific language.
    id  string
    The id parameter specifies a comma-separated list of the YouTube video ID(s) for the resource(s) that are being retrieved. In a video resource, the id property specifies the video's ID.

    locale  string  The locale parameter indicates that the player should load the legacy branding associated with a specified content partner.
    rating  string
    Acceptable values are:

        dislike - Retrieves a list of videos that were rated as disliked by the authenticated user.
        like  - Retrieves a list of videos that were rated as liked by the authenticated user.
        none - Undocumented

    Required parameters
    Set the part parameter value to ---> part=contentDetails

    Authorization
    This request requires authorization with at least one of the following scopes (read more about authentication and authorization).

        https://www.googleapis.com/auth/youtube
        https://www.googleapis.com/auth/youtube.force-ssl
        https://www.googleapis.com/auth/youtube.readonly
 */

[Serializable]
public class YouTubeVideoList
{
    public YouTubeVideoItem[] items;

    /// <summary>
    /// Returns -1 when no item has the id; throws if items is null.
    /// </summary>
    public int GetVideoDuration(string id)
    {
        foreach (YouTubeVideoItem video in items)
        {
            if (video.id == id)
            {
                return video.contentDetails.GetDuration();
            }
        }

        return -1;
    }
}

[Serializable]
public class YouTubeVideoItem
{
    public string id;
    public YouTubeVideoContentDetails contentDetails;
}

[Serializable]
public class YouTubeVideoContentDetails
{
    public string duration;

    //Parsing
    public int GetDuration()
    {
        string formattedDuration = duration;
        int hours = 0;
        int hoursIndex = formattedDuration.IndexOf('H');
        if (hoursIndex >= 0)
        {
            int hoursStart = formattedDuration.IndexOf('T') + 1;
            hours = Int32.Parse(formattedDuration.Substring(hoursStart, hoursIndex - hoursStart));
            formattedDuration = "PT" + formattedDuration.Substring(hoursIndex + 1);
        }
        // Splitting on the markers leaves only the numbers, e.g. "PT4M13S" gives ["4", "13"] and
        // 253.
        string[] timeElements = formattedDuration.Split(new string[] { "PT", "M", "S" }, StringSplitOptions.RemoveEmptyEntries);

        //This means we have two elements
        int intDuration = 0;
        if (timeElements.Length == 2)
        {
            intDuration += Int32.Parse(timeElements[0]) * 60;
            intDuration += Int32.Parse(timeElements[1]);
        }

        //Deal w/ this being funny
        if (timeElements.Length == 1)
        {
            if (duration.Contains("M"))
            {
                intDuration += Int32.Parse(timeElements[0]) * 60;
            }

            if (duration.Contains("S"))
            {
                intDuration += Int32.Parse(timeElements[0]);
            }
        }

        // Returns 0 when no parts are recognized.
        return intDuration + hours * 3600;
    }
}
