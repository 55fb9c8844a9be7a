// Stand-in for the Spine runtime's Slot: one drawing slot of a skeleton, with its visibility and
// colour alpha; ToString gives its name.
namespace Spine
{
    public class Slot
    {
        private readonly string mName;

        public bool visible = true;
        public float a = 1f;

        public Slot(string name)
        {
            mName = name;
        }

        public override string ToString() { return mName; }
    }
}
