// Stand-in for YoutubeExtractor's DownloadUrlResolver: resolves a video page URL into playable
// stream URLs. Plain, without network: the one result is the URL it was given, as an MP4 at 720p.
using System.Collections;
using System.Collections.Generic;

public static class DownloadUrlResolver
{
    /// <summary>The resolve as a call object: yield its Run() in a coroutine, then read Succeeded and Results.</summary>
    public class GetDownloadUrlsCall
    {
        private readonly string mVideoUrl;

        public bool Succeeded { get; private set; }

        public IEnumerable<VideoInfo> Results { get; private set; }

        internal GetDownloadUrlsCall(string videoUrl)
        {
            mVideoUrl = videoUrl;
            Results = new List<VideoInfo>();
        }

        public IEnumerator Run()
        {
            if (!string.IsNullOrEmpty(mVideoUrl))
            {
                Results = new List<VideoInfo> { new VideoInfo(YoutubeExtractor.VideoType.Mp4, 720, mVideoUrl) };
                Succeeded = true;
            }
            yield break;
        }
    }

    public static GetDownloadUrlsCall GetDownloadUrls(string videoUrl, bool decryptSignature = true)
    {
        return new GetDownloadUrlsCall(videoUrl);
    }
}
