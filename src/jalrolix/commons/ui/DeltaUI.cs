/*
 * Unity UI element that shows one Delta through a front and a back sub-view and turns pointer
 * input into dragging, press-and-hold enlarging and taps. Drag events always reach an enclosing
 * ScrollRect first, so the list still scrolls. The card itself moves only when Draggable is set:
 * it is reparented under TopMostTransform and put back on release unless an EndDrag handler clears
 * ResetOnEndDrag. A hold of 400 ms or more enlarges the card, and a shorter release counts as a
 * tap. SetDelta records the resting scale the pointer handlers restore, so it should run before
 * any press.
 */
using DG.Tweening;
using quarefen.jalrolix.commons.models;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace quarefen.jalrolix.commons.ui
{
    /// <summary>
    /// UI of delta
    /// </summary>
    public class DeltaUI : Graphic, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        /// <summary>
        /// Trigger names are hashed once and reused by SetTrigger.
        /// </summary>
        private static int SWITCH = Animator.StringToHash("Switch");
        private static int CLICK = Animator.StringToHash("Click");
        [SerializeField]
        private Deltas deltas;
        public Delta Delta
        {
            get
            {
                return delta;
            }
            set
            {
                SetDelta(value);
            }
        }
        private Delta delta;

        [Header("Animation")]
        [SerializeField]
        private Animator animator;
        [SerializeField]
        private DeltaFrontUI front;
        [SerializeField]
        private DeltaBackUI back;
        [SerializeField]
        private GameObject freeDelta;
        /// <summary>
        /// Which face the flip should leave on top; SwitchFace toggles it and SwitchFaceOrder reads
        /// it.
        /// </summary>
        private bool bonusInFront;

        [Header("Behaviour")]
        public bool switchOnClick;
        public bool CanMagnify;
        /// <summary>
        /// Boundary between a tap and a hold: releasing sooner counts as a click, while holding
        /// this long or longer enlarges the card.
        /// </summary>
        private float millisecondsThreshold = 400;

        [Header("Defaults")]
        [SerializeField]
        private Delta defaultDelta;
        public bool Draggable { get; set; }
        public Transform TopMostTransform { get; set; }
        private Vector3 initialPosition;
        public bool ResetOnEndDrag { get; set; }

        private ScrollRect scrollRect;
        public Transform InitialParent { get; private set; }

        public event Action BeginDrag;
        public event Action Drag;
        public event Action EndDrag;
        public event Action<DeltaUI> OnClick;
        private CanvasGroup group;
        private DateTime pointerDownDate;
        /// <summary>
        /// Resting scale captured in SetDelta; the magnifier multiplies it, and pointer up or exit
        /// returns the transform to it.
        /// </summary>
        private Vector3 localScale;

        protected override void Awake()
        {
            base.Awake();
            group = GetComponent<CanvasGroup>();
            // Nearest ScrollRect on this object or an ancestor; when it is null, drag events are
            // not forwarded.
            scrollRect = GetComponentInParent<ScrollRect>();
        }


        /// <summary>
        /// A null delta shows defaultDelta on both faces and leaves the freeDelta marker as it was.
        /// </summary>
        public void SetDelta(Delta delta)
        {
            this.delta = delta;
            if (delta != null){
                freeDelta.SetActive(delta.isFreeDelta);
                front.Init(deltas, delta);
                back.Init(deltas, delta.Back);
            }
            else
            {
                front.Init(deltas, defaultDelta);
                back.Init(deltas, defaultDelta.Back);
            }
            localScale = transform.localScale;
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (scrollRect)
            {
                scrollRect.OnBeginDrag(eventData);
            }
            if (!Draggable)
            {
                return;
            }
            // Stops this card from catching raycasts while it is dragged, so drop targets
            // underneath receive pointer events; OnEndDrag turns it back on.
            group.blocksRaycasts = false;

            if (BeginDrag != null)
            {
                BeginDrag();
            }

            // Set to true at the start of every drag; an EndDrag handler can set it to false to
            // keep the card where it was dropped.
            ResetOnEndDrag = true;
            initialPosition = transform.localPosition;
            InitialParent = transform.parent;
            // Reparents the card so it draws above its old siblings; passing true keeps its world
            // position, so it doesn't jump.
            transform.SetParent(TopMostTransform, true);
        }

        public void EnableInteractions()
        {
            group.blocksRaycasts = true;
        }

        public void DisableInteraction()
        {
            group.blocksRaycasts = false;
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (scrollRect)
            {
                scrollRect.OnDrag(eventData);
            }
            if (!Draggable)
            {
                return;
            }
            if (Drag != null)
            {
                Drag();
            }
            // Adds the pointer's screen-space movement since the last event straight to the world
            // position.
            transform.position += (Vector3)eventData.delta;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (scrollRect)
            {
                scrollRect.OnEndDrag(eventData);
            }
            if (!Draggable)
            {
                return;
            }
            group.blocksRaycasts = true;
            // EndDrag handlers run before the reset check, so they can still clear ResetOnEndDrag
            // or read InitialParent.
            if (EndDrag != null)
            {
                EndDrag();
            }
            if (ResetOnEndDrag)
            {
                Debug.Log("DELTAUI :: RESET POSITION ON END DRAG");
                // The parent is restored first because initialPosition is relative to the original
                // parent.
                transform.SetParent(InitialParent, true);
                transform.localPosition = initialPosition;
            }
        }

        #region Switch

        private void SwitchFace()
        {
            bonusInFront = !bonusInFront;
            animator.SetTrigger(SWITCH);
        }

        /// <summary>
        /// A face moved to first sibling is drawn first, so the other face renders over it: when
        /// bonusInFront is true, the back ends on top.
        /// </summary>
        private void SwitchFaceOrder()
        {
            if (bonusInFront)
            {
                front.transform.SetAsFirstSibling();
            }
            else
            {
                back.transform.SetAsFirstSibling();
            }
        }

        #endregion

        #region Magnifier

        void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
        {
            // Cancels a magnifier left over from an earlier press before timing this one.
            StopAllCoroutines();
            pointerDownDate = DateTime.Now;
            if (CanMagnify){
                StartCoroutine(MagnifierCoroutine());
            }
        }

        private IEnumerator MagnifierCoroutine()
        {
            while (true)
            {
                // Checked at each frame end: with a resting scale of 1, the card becomes 1.5 once
                // 400 ms have passed since the press, and then the coroutine ends.
                if ((DateTime.Now - pointerDownDate).TotalMilliseconds >= millisecondsThreshold)
                {
                    transform.localScale = localScale * 1.5f;
                    break;
                }
                yield return new WaitForEndOfFrame();
            }
        }

        void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
        {
            StopAllCoroutines();
            transform.localScale = localScale;
            // Only a short press counts; a hold of 400 ms or more has already enlarged the card
            // and fires no click.
            if ((DateTime.Now - pointerDownDate).TotalMilliseconds < millisecondsThreshold)
            {
                // A quick release that ends a drag is not a click.
                if (eventData.dragging)
                {
                    return;
                }
                if (OnClick != null)
                {
                    OnClick(this);
                }
                // OnClick listeners run before the face flips or the Click animation starts.
                if (switchOnClick)
                {
                    SwitchFace();
                }
                else
                {
                    animator.SetTrigger(CLICK);
                }
            }
        }

        void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
        {
            // Leaving the card cancels a pending enlargement and undoes one already applied.
            StopAllCoroutines();
            transform.localScale = localScale;
        }

        #endregion
    }
}
