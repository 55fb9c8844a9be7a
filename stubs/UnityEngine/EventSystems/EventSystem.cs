// Stand-in for UnityEngine.EventSystems.EventSystem: the UI input hub; with no input device it only
// remembers the current one and the selected object.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> sSystems = new List<EventSystem>();
        private static EventSystem sCurrent;

        private GameObject m_CurrentSelectedGameObject;

        public bool sendNavigationEvents = true;
        public int pixelDragThreshold = 10;
        public GameObject firstSelectedGameObject;

        /// <summary>
        /// Falls back to the first enabled system listed; Unity gives the list's first entry, and
        /// its setter moves the value there.
        /// </summary>
        public static EventSystem current
        {
            get
            {
                if (sCurrent != null) return sCurrent;
                foreach (EventSystem s in sSystems)
                {
                    if (s != null && s.isActiveAndEnabled) return s;
                }
                return null;
            }
            set { sCurrent = value; }
        }

        public GameObject currentSelectedGameObject => m_CurrentSelectedGameObject;

        public bool alreadySelecting { get; private set; }

        public void SetSelectedGameObject(GameObject selected)
        {
            SetSelectedGameObject(selected, new BaseEventData(this));
        }

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (alreadySelecting || selected == m_CurrentSelectedGameObject) return;
            alreadySelecting = true;
            GameObject old = m_CurrentSelectedGameObject;
            m_CurrentSelectedGameObject = selected;
            if (old != null) ExecuteEvents.Execute<IDeselectHandler>(old, pointer, (h, d) => h.OnDeselect(d));
            if (selected != null) ExecuteEvents.Execute<ISelectHandler>(selected, pointer, (h, d) => h.OnSelect(d));
            alreadySelecting = false;
        }

        // No pointer input in the stand-in: nothing is ever over a UI object.
        public bool IsPointerOverGameObject() => false;
        public bool IsPointerOverGameObject(int pointerId) => false;

        /// <summary>
        /// Only empties the list here; Unity fills it from every active raycaster, sorted.
        /// </summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
        }

        private void OnEnable()
        {
            if (!sSystems.Contains(this)) sSystems.Add(this);
        }

        private void OnDisable()
        {
            sSystems.Remove(this);
            if (sCurrent == this) sCurrent = null;
        }
    }
}
