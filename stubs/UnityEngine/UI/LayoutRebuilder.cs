// Stand-in for UnityEngine.UI.LayoutRebuilder: runs the layout pass at once for a UI subtree (children
// first for sizes, then each layout group / size fitter from the top down).
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            if (layoutRoot == null) return;
            Layout(layoutRoot);
        }

        public static void MarkLayoutForRebuild(RectTransform rect)
        {
            ForceRebuildLayoutImmediate(rect);
        }

        private static void Layout(RectTransform rt)
        {
            if (rt == null || !rt.gameObject.activeInHierarchy) return;
            // Size fitters first so that a group arranges inside its final size, then the groups, then the children.
            foreach (Component c in rt.GetComponents<Component>())
            {
                ILayoutSelfController self = c as ILayoutSelfController;
                Behaviour b = c as Behaviour;
                if (self == null || (b != null && !b.enabled)) continue;
                self.SetLayoutHorizontal();
                self.SetLayoutVertical();
            }
            foreach (Component c in rt.GetComponents<Component>())
            {
                ILayoutGroup group = c as ILayoutGroup;
                Behaviour b = c as Behaviour;
                if (group == null || (b != null && !b.enabled)) continue;
                group.SetLayoutHorizontal();
            }
            List<RectTransform> children = new List<RectTransform>();
            for (int i = 0; i < rt.childCount; i++)
            {
                RectTransform child = rt.GetChild(i) as RectTransform;
                if (child != null) children.Add(child);
            }
            foreach (RectTransform child in children) Layout(child);
        }
    }
}
