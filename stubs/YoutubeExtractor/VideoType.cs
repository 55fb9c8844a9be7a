// Stand-in for YoutubeExtractor's VideoType (the kind of a stream, e.g. Mp4). The project keeps its own
// copy of the library's enum, global VideoType in src/UniWebView.cs, which this stand-in library can't
// reference; so this one is a small value type that compares equal (==, !=) both with itself and
// with any enum value of the same name, e.g. the project's VideoType.Mp4.
using System;

namespace YoutubeExtractor
{
    public struct VideoType : IEquatable<VideoType>
    {
        private readonly string mName;

        private VideoType(string name)
        {
            mName = name;
        }

        public static readonly VideoType Mp4 = new VideoType("Mp4");

        public bool Equals(VideoType other) { return mName == other.mName; }

        public override bool Equals(object obj)
        {
            if (obj is VideoType)
                return Equals((VideoType)obj);
            var e = obj as Enum;
            return e != null && e.ToString() == mName;
        }

        public override int GetHashCode() { return mName == null ? 0 : mName.GetHashCode(); }

        public override string ToString() { return mName; }

        public static bool operator ==(VideoType a, VideoType b) { return a.Equals(b); }

        public static bool operator !=(VideoType a, VideoType b) { return !a.Equals(b); }

        public static bool operator ==(VideoType a, Enum b) { return a.Equals(b); }

        public static bool operator !=(VideoType a, Enum b) { return !a.Equals(b); }
    }
}
