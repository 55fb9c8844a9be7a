// Stand-in for UnityEngine.UI.Selectable: the base of controls that can be interacted with.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor;
        public Color highlightedColor;
        public Color pressedColor;
        public Color disabledColor;
        public float colorMultiplier;
        public float fadeDuration;

        public static ColorBlock defaultColorBlock => new ColorBlock
        {
            normalColor = new Color32(255, 255, 255, 255),
            highlightedColor = new Color32(245, 245, 245, 255),
            pressedColor = new Color32(200, 200, 200, 255),
            disabledColor = new Color32(200, 200, 200, 128),
            colorMultiplier = 1f,
            fadeDuration = 0.1f,
        };
    }

    [RequireComponent(typeof(RectTransform))]
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        public enum Transition
        {
            None = 0,
            ColorTint = 1,
            SpriteSwap = 2,
            Animation = 3,
        }

        private static readonly List<Selectable> sSelectables = new List<Selectable>();

        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private Graphic m_TargetGraphic;
        [SerializeField] private Transition m_Transition = Transition.ColorTint;
        [SerializeField] private ColorBlock m_Colors = ColorBlock.defaultColorBlock;

        protected bool isPointerInside { get; set; }
        protected bool isPointerDown { get; set; }

        public static List<Selectable> allSelectables => sSelectables;

        public bool interactable
        {
            get { return m_Interactable; }
            // Only the flag is stored here, unlike Unity, which on false also clears the
            // EventSystem selection if this object holds it and refreshes the visual state.
            set { m_Interactable = value; }
        }

        public Graphic targetGraphic { get { return m_TargetGraphic; } set { m_TargetGraphic = value; } }
        public Transition transition { get { return m_Transition; } set { m_Transition = value; } }
        public ColorBlock colors { get { return m_Colors; } set { m_Colors = value; } }
        public Image image { get { return m_TargetGraphic as Image; } set { m_TargetGraphic = value; } }
        public Animator animator => GetComponent<Animator>();

        // Interactable unless a CanvasGroup above it forbids interaction.
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            Transform t = transform;
            while (t != null)
            {
                CanvasGroup g = t.GetComponent<CanvasGroup>();
                if (g != null && g.enabled)
                {
                    if (!g.interactable) return false;
                    if (g.ignoreParentGroups) break;
                }
                t = t.parent;
            }
            return true;
        }

        public virtual void Select()
        {
            EventSystem es = EventSystem.current;
            if (es != null && !es.alreadySelecting) es.SetSelectedGameObject(gameObject);
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            if (IsInteractable()) Select();
            isPointerDown = true;
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            isPointerDown = false;
        }

        /// <summary>
        /// These pointer and selection handlers only track flags or do nothing, and no color tint,
        /// sprite swap or animation is applied, unlike Unity, which moves targetGraphic to the new
        /// selection state.
        /// </summary>
        public virtual void OnPointerEnter(PointerEventData eventData) { isPointerInside = true; }
        public virtual void OnPointerExit(PointerEventData eventData) { isPointerInside = false; }
        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnDeselect(BaseEventData eventData) { }

        protected virtual void OnEnable()
        {
            if (!sSelectables.Contains(this)) sSelectables.Add(this);
        }

        protected virtual void OnDisable()
        {
            sSelectables.Remove(this);
            isPointerDown = false;
            isPointerInside = false;
        }
    }
}
