// Stand-in for the Spine runtime's Skeleton: the posed instance of a skeleton's data; here its
// slots and its tint colour.
namespace Spine
{
    public class Skeleton
    {
        public ExposedList<Slot> Slots { get; private set; }

        public float R = 1f, G = 1f, B = 1f, A = 1f;

        public Skeleton(string[] slotNames)
        {
            Slots = new ExposedList<Slot>();
            if (slotNames != null)
                foreach (string name in slotNames)
                    Slots.Add(new Slot(name));
        }

        /// <summary>Tints the whole skeleton.</summary>
        public void SetColor(UnityEngine.Color color)
        {
            R = color.r;
            G = color.g;
            B = color.b;
            A = color.a;
        }
    }
}
