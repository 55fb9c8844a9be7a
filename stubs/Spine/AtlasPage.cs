// Stand-in for the Spine runtime's AtlasPage: one texture page of a Spine atlas (handed to the
// project's TextureLoader).
namespace Spine
{
    public class AtlasPage
    {
    }
}
