// Stand-in for UnityEngine.UI.MaskableGraphic: a Graphic that a Mask can clip (the setting is kept).
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public abstract class MaskableGraphic : Graphic
    {
        [Serializable]
        public class CullStateChangedEvent : UnityEvent<bool>
        {
        }

        [SerializeField] private bool m_Maskable = true;
        [SerializeField] private CullStateChangedEvent m_OnCullStateChanged = new CullStateChangedEvent();

        public bool maskable { get { return m_Maskable; } set { m_Maskable = value; } }
        public CullStateChangedEvent onCullStateChanged { get { return m_OnCullStateChanged; } set { m_OnCullStateChanged = value; } }

        /// <summary>
        /// Both are empty here. In Unity they refresh the graphic's clipping and stencil masking.
        /// </summary>
        public virtual void RecalculateClipping() { }
        public virtual void RecalculateMasking() { }
    }
}
