// Stand-in for YoutubeExtractor's VideoInfo: one stream of a video (kind, vertical resolution, URL).
public class VideoInfo
{
    public YoutubeExtractor.VideoType VideoType { get; private set; }

    public int Resolution { get; private set; }

    public string DownloadUrl { get; private set; }

    public VideoInfo(YoutubeExtractor.VideoType videoType, int resolution, string downloadUrl)
    {
        VideoType = videoType;
        Resolution = resolution;
        DownloadUrl = downloadUrl;
    }
}
