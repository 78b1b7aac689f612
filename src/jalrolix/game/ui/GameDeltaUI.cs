/*
 * Presents one card (a Delta) on screen and runs its animations and touch input. Init binds the
 * model to the front and back views, and then other code drives flips, color rotation, bonus
 * effects, death into a graveyard and revival onto a stack. Each of these reports completion
 * through a callback. Input is modal: StartAttackInteraction lets the card be dragged onto an
 * allowed target, and StartSelectableFromGraveyard forwards drags to a scroll view and reports
 * short taps. Separately, holding the pointer for 400 ms magnifies the card until release or exit.
 */
namespace quarefen.jalrolix.game.ui {
    using DG.Tweening;
    using quarefen.jalrolix.commons;
    using quarefen.jalrolix.commons.models;
    using quarefen.jalrolix.commons.ui;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    public class GameDeltaUI : MonoBehaviour,
        IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler {

        [Header("DataBases")]
        [SerializeField]
        Deltas deltas;
        [SerializeField]
        DeltaFrontUI front;
        [SerializeField]
        DeltaBackUI back;

        /// <summary>
        /// Fetched in Awake; its alpha, interactable and blocksRaycasts carry the fade, the input
        /// enable and the drop-through state during drags.
        /// </summary>
        CanvasGroup group;
        public Delta Delta { get; private set; }
        public StackUI Stack { get; private set; }
        /// <summary>
        /// Set by Die and cleared by Revive; while set, Rotate does nothing and a magnified card is
        /// not raised in sibling order.
        /// </summary>
        bool isDead = false;
        /// <summary>
        /// Resting scale that magnification multiplies and pointer release restores; re-recorded
        /// whenever the card settles somewhere new (Init, Revive, Die).
        /// </summary>
        Vector3 localScale;
        /// <summary>
        /// Cached in Init so HasBonus answers without reading the model.
        /// </summary>
        bool deltaBackHasBonus;

        [Header("Flip")]
        [SerializeField]
        [Range(0f, 1f)]
        float flipDuration = 0.5f;
        [SerializeField]
        Transform flipTransform;
        bool flipped;

        [Header("Rotate")]
        [SerializeField]
        DeltaColor currentColorOrientation = DeltaColor.Blue;
        [SerializeField]
        Transform rotateTransform;
        [SerializeField]
        [Range(0F, 1F)]
        float rotateDuration;

        [Header("Drag Params")]
        [SerializeField]
        bool smoothDrag = false;
        [Range(0f, 1f)]
        [SerializeField]
        float smoothTime = 0.1f;
        [Range(0f, 1f)]
        [SerializeField]
        float rotationSlerp = 0.1f;
        [SerializeField]
        float dragRotationMultiplier = 0.1f;
        [SerializeField]
        GameObject attackPanel;

        bool attackInteraction = false;
        /// <summary>
        /// World position of the pointer at the previous drag event; each OnDrag moves the card by
        /// the difference, so the card keeps its offset from the finger instead of snapping its
        /// centre under it.
        /// </summary>
        Vector3 lastDragWorldPos;
        /// <summary>
        /// Where DragUpdate moves the card each frame; OnDrag adds pointer movement to it.
        /// </summary>
        Vector3 targetPosition;
        Coroutine dragCoroutine;
        /// <summary>
        /// Tilt from the latest pointer movement, applied on top of initialRotation and reset to
        /// identity after every frame.
        /// </summary>
        Quaternion targetRotation;
        Quaternion initialRotation;
        /// <summary>
        /// Return point when a drag ends without a valid drop; captured by Init, LockPosition and
        /// StartAttackInteraction.
        /// </summary>
        Vector3 initialPosition;

        /// <summary>
        /// Ids of cards this one may attack; null outside attack interaction.
        /// </summary>
        HashSet<int> attackTargets;
        bool graveyardInteraction = false;
        ScrollRect graveyardScrollRect;
        Action<GameDeltaUI> graveyardSelectedCallback;
        bool hasAttackPlus = false;
        /// <summary>
        /// Time of the last press, used both to trigger magnification and to tell a tap from a
        /// hold.
        /// </summary>
        DateTime pointerDownDate;
        Coroutine magnifierCoroutine;

        [Header("Die animation")]
        [Range(0f, 2f)]
        [SerializeField]
        float dieAnimationTime = 0.5f;
        [Range(0f, 50f)]
        [SerializeField]
        float dieAnimationStrength = 4f;
        [Range(0f, 50f)]
        [SerializeField]
        int dieAnimationVibrato = 50;
        [Range(0f, 2f)]
        [SerializeField]
        float moveToGraveyardTime = 0.7f;

        [Header("Bonuses")]
        [Range(0f, 2f)]
        [SerializeField]
        float bonusIconAnimDuration = 1f;
        [Range(0f, 2f)]
        [SerializeField]
        float bonusAtqPunchValue = 1.2f;
        [Range(0f, 2f)]
        [SerializeField]
        float bombAnimDuration = 1f;
        [Range(0f, 2f)]
        [SerializeField]
        float bonusRevealDuration = 1f;

        float millisecondsThreshold = 400f;

        /// <summary>
        /// Cards start hidden and non-interactive until a caller activates them and opens an
        /// interaction.
        /// </summary>
        void Awake() {
            group = GetComponent<CanvasGroup>();
            group.interactable = false;
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Must run before anything reads Delta, Stack or localScale; it also records the current
        /// position as the drag return point.
        /// </summary>
        public void Init(Delta delta, StackUI stack) {
            Delta = delta;
            Stack = stack;
            front.Init(deltas, delta);
            back.Init(deltas, delta.Back);
            LockPosition();
            localScale = transform.localScale;

            deltaBackHasBonus = delta.Back.Bonus != Bonus.None;
        }

        public void LockPosition() {
            initialPosition = transform.position;
        }

        /// <summary>
        /// The whole card group fades, and the callback fires only after the fade ends; ShowDelta
        /// does the same toward full alpha.
        /// </summary>
        public void HideDelta(Action callback) {
            group.DOFade(0f, 0.7f).OnComplete(() => {
                callback?.Invoke();
            });
        }

        public void ShowDelta(Action callback) {
            group.DOFade(1f, 0.3f).OnComplete(() => {
                callback?.Invoke();
            });
        }

        public bool HasBonus() {
            return deltaBackHasBonus;
        }

        public bool IsFlipped => flipped;

        /// <summary>
        /// Instant flip with no animation: half a turn about flipTransform's local up axis plus a
        /// face swap.
        /// </summary>
        public void Flip() {
            flipped = !flipped;
            flipTransform.Rotate(Vector3.up, 180f, Space.Self);
            back.gameObject.SetActive(flipped);
            front.gameObject.SetActive(!flipped);
        }

        /// <summary>
        /// Turns 90 degrees and swaps the visible face while the card is edge-on, so the change is
        /// hidden. It then turns another 90 degrees, ending half a turn from the start after
        /// flipDuration.
        /// </summary>
        public void AnimateFlip(Action callback) {
            // Toggled before the animation, so IsFlipped already reports the final face while the
            // turn plays.
            flipped = !flipped;
            var sequence = DOTween.Sequence();
            sequence.Append(flipTransform.DOBlendableLocalRotateBy(Vector3.up * 90f, flipDuration * 0.5f));
            sequence.AppendCallback(() => {
                back.gameObject.SetActive(flipped);
                front.gameObject.SetActive(!flipped);
            });
            sequence.Append(flipTransform.DOBlendableLocalRotateBy(Vector3.up * 90f, flipDuration * 0.5f));
            sequence.OnComplete(() => {
                callback?.Invoke();
            });

            sequence.Play();
        }

        private void RotateTest() {
            currentColorOrientation = (DeltaColor)(((int)currentColorOrientation + 1) % Enum.GetValues(typeof(DeltaColor)).Length);
            Rotate(currentColorOrientation);
        }

        /// <summary>
        /// Ignored while the card is dead, so a card in the graveyard keeps its orientation.
        /// </summary>
        public void Rotate(DeltaColor deltaColor) {
            if (isDead) {
                return;
            }
            RotateTo(deltaColor);
        }

        public void RotateToTopColor() {
            RotateTo(Delta.Front.Color);
        }

        /// <summary>
        /// The angle is the target color's slot minus the front color's slot, with Blue, Yellow and
        /// Red at 0, 120 and 240 degrees. Asking for the front color itself therefore yields zero.
        /// Example: front Yellow and target Red give 240 - 120 = 120; front Red and target Blue
        /// give -240, the same orientation as 120.
        /// </summary>
        private void RotateTo(DeltaColor deltaColor) {
            currentColorOrientation = deltaColor;
            float angleTarget = 0f;
            switch (deltaColor) {
                case DeltaColor.Blue:
                    angleTarget = angleTarget + 0f;
                    break;

                case DeltaColor.Yellow:
                    angleTarget = angleTarget + 120f;
                    break;

                case DeltaColor.Red:
                    angleTarget = angleTarget + 240f;
                    break;
            }
            switch (Delta.Front.Color) {
                case DeltaColor.Blue:
                    angleTarget = angleTarget - 0f;
                    break;

                case DeltaColor.Yellow:
                    angleTarget = angleTarget - 120f;
                    break;

                case DeltaColor.Red:
                    angleTarget = angleTarget - 240f;
                    break;
            }
            rotateTransform.DOLocalRotate(Vector3.forward * angleTarget, rotateDuration);
        }

        /// <summary>
        /// Enables input and snapshots the current position as the return point. The callback later
        /// receives this card's id, then the target's id.
        /// </summary>
        public void StartAttackInteraction(HashSet<int> targets, Action<int, int> callback) {
            attackInteraction = true;
            group.interactable = true;
            LockPosition();
            attackTargets = targets;
            OnAttackConfirmed += callback;
        }

        /// <summary>
        /// Drops the target set and every confirmation subscriber, ending attack mode.
        /// </summary>
        public void StopAttackInteraction() {
            attackInteraction = false;
            group.interactable = false;
            attackTargets = null;
            OnAttackConfirmed = null;
        }

        /// <summary>
        /// Raycasts on this card are disabled so the hover results during the drag see what lies
        /// beneath it. Running tweens are killed so they don't fight the drag coroutine.
        /// </summary>
        public void OnBeginDrag(PointerEventData eventData) {
            if (attackInteraction) {
                group.blocksRaycasts = false;
                transform.SetAsLastSibling();

                transform.DOKill();

                targetPosition = transform.position; // inicializamos la posición
                initialRotation = transform.localRotation;
                dragCoroutine = StartCoroutine(DragUpdate());

                // The card's z is used as the screen point's depth, so that start and later drag
                // points are converted the same way.
                Vector3 screenPos = eventData.position;
                screenPos.z = transform.position.z;
                var camera = Camera.main;
                lastDragWorldPos = camera.ScreenToWorldPoint(screenPos);
            } else if (graveyardInteraction) {
                graveyardScrollRect.OnBeginDrag(eventData);
            }
        }

        public void OnDrag(PointerEventData eventData) {
            if (attackInteraction && dragCoroutine != null) {
                Vector3 screenPos = eventData.position;
                var camera = Camera.main;
                screenPos.z = transform.position.z;
                Vector3 currentMouseWorldPos = camera.ScreenToWorldPoint(screenPos); // obtenemos posición del mouse en espacio del mundo
                Vector3 delta = currentMouseWorldPos - lastDragWorldPos; // obtenemos la diferencia de movimiento en espacio mundo
                lastDragWorldPos = currentMouseWorldPos;

                // Only the xy movement is applied, so the card keeps its depth.
                delta.z = 0;
                targetPosition += delta;

                // Tilt follows the last movement, expressed in the card's local axes and scaled by
                // dragRotationMultiplier. Moving up gives a positive x rotation and moving right a
                // negative y rotation.
                targetRotation = Quaternion.Euler(transform.InverseTransformDirection(delta.y, -delta.x, 0f) * dragRotationMultiplier);
                targetRotation.z = 0;

                // Hidden first, then shown again if any hovered card is a valid target other than
                // this one, so the panel follows the current hover.
                attackPanel.SetActive(false);

                foreach (var result in eventData.hovered) {
                    var other = result.GetComponentInParent<GameDeltaUI>();
                    if (other && other.Delta.Id != Delta.Id && attackTargets.Contains(other.Delta.Id)) {
                        // show attack panel
                        attackPanel.SetActive(true);
                    }
                }
            } else if (graveyardInteraction) {
                graveyardScrollRect.OnDrag(eventData);
            }
        }

        public void OnEndDrag(PointerEventData eventData) {
            if (attackInteraction && dragCoroutine != null) {
                // Drops on the first hovered valid target, firing the confirmation once. On a miss
                // the card slides back to initialPosition at 800 units per second; on a hit it
                // stays where it was dropped.
                bool attackConfirmed = false;
                foreach (var result in eventData.hovered) {
                    var other = result.GetComponentInParent<GameDeltaUI>();
                    if (other && other.Delta.Id != Delta.Id && attackTargets.Contains(other.Delta.Id)) {
                        // show attack panel
                        attackPanel.SetActive(true);
                        attackConfirmed = true;
                        if (OnAttackConfirmed != null) {
                            OnAttackConfirmed(Delta.Id, other.Delta.Id);
                        }
                        break;
                    }
                }
                attackPanel.SetActive(false);
                group.blocksRaycasts = true;

                if (dragCoroutine != null) {
                    StopCoroutine(dragCoroutine);
                }
                // The drag tilt is cleared at once rather than eased back.
                transform.localRotation = initialRotation;

                if (!attackConfirmed) {
                    transform.DOMove(initialPosition, 800f).SetSpeedBased();
                }
            } else if (graveyardInteraction) {
                graveyardScrollRect.OnEndDrag(eventData);
            }
        }

        /// <summary>
        /// Each frame it moves the card toward targetPosition, damped or directly, and eases its
        /// rotation by the fraction rotationSlerp toward initialRotation times the latest tilt.
        /// </summary>
        IEnumerator DragUpdate() {
            var dampVelocity = Vector3.zero;
            while (true) {
                // Yielding a plain value waits one frame.
                yield return true;

                if (smoothDrag) {
                    // función de interpolación (smoothDamp, Slerp, etc.)
                    transform.position = Vector3.SmoothDamp(transform.position, targetPosition, ref dampVelocity, smoothTime);
                } else {
                    transform.position = targetPosition;
                }

                transform.localRotation = Quaternion.Slerp(transform.localRotation, initialRotation * targetRotation, rotationSlerp);
                // Resetting to identity each frame makes the tilt settle back once the pointer
                // stops moving.
                targetRotation = Quaternion.identity;
            }
        }

        private event Action<int, int> OnAttackConfirmed;

        /// <summary>
        /// In graveyard mode, drags scroll the given ScrollRect, and a short press that is not a
        /// drag selects this card (see OnPointerUp).
        /// </summary>
        public void StartSelectableFromGraveyard(ScrollRect rect, Action<GameDeltaUI> selectDeltaCallback) {
            graveyardInteraction = true;
            group.interactable = true;
            graveyardScrollRect = rect;
            graveyardSelectedCallback = selectDeltaCallback;
        }

        public void StopSelectableFromGraveyard() {
            graveyardInteraction = false;
            group.interactable = false;
        }

        /// <summary>
        /// Reparents the card while keeping its world placement, then over 0.7 s moves, scales and
        /// rotates it to match the stack. The callback runs after the card records its new resting
        /// scale and turns to currentColor.
        /// </summary>
        public void Revive(StackUI stack, Transform parent, DeltaColor currentColor, Action callback) {
            transform.SetParent(parent, true);
            transform.SetAsLastSibling();
            Stack = stack;
            var seq = DOTween.Sequence();
            seq.Append(transform.DOMove(stack.transform.position, 0.7f));
            seq.Join(transform.DOScale(stack.transform.localScale, 0.7f));
            seq.Join(transform.DORotate(stack.transform.eulerAngles, 0.7f));
            seq.AppendCallback(() => {
                localScale = transform.localScale;
                Rotate(currentColor);
                callback?.Invoke();
            });
            // Cleared before the sequence plays, so the Rotate call in its end callback is not
            // ignored.
            isDead = false;
            seq.Play();
        }

        /// <summary>
        /// Bonuses are flushed first. The card then shakes, flies to the graveyard target while
        /// matching the graveyard parent's scale and rotation, records that scale as resting, and
        /// is handed to the graveyard before the callback.
        /// </summary>
        public void Die(GraveyardUI graveUI, Action callback) {
            isDead = true;
            FlushBonuses(() => {
                var seq = DOTween.Sequence();
                seq.Append(transform.DOShakePosition(dieAnimationTime, dieAnimationStrength, dieAnimationVibrato));
                seq.Append(transform.DOMove(graveUI.DeltaTarget.position, moveToGraveyardTime));
                seq.Join(transform.DOScale(graveUI.DeltaParent.localScale, moveToGraveyardTime));
                seq.Join(transform.DORotate(graveUI.DeltaParent.eulerAngles, moveToGraveyardTime));
                seq.AppendCallback(() => {
                    localScale = transform.localScale;
                    graveUI.AddDelta(this);
                    callback?.Invoke();
                });

                seq.Play();
            });
        }

        /// <summary>
        /// Spawns a copy of the back's bonus icon beside it, grows the copy to scale 3 while fading
        /// it out over bonusRevealDuration, then destroys the copy before calling back; the
        /// original icon stays as it was.
        /// </summary>
        public void AnimateBonus(Action callback) {
            GameObject backDuplicate = Instantiate(back.BonusGO, back.BonusGO.transform.parent, false);
            backDuplicate.transform.DOScale(3f, bonusRevealDuration);
            backDuplicate.GetComponent<Image>().DOFade(0f, bonusRevealDuration).OnComplete(() => {
                Destroy(backDuplicate);
                callback?.Invoke();
            });
        }

        /// <summary>
        /// Displays each attack raised by value. Example: yellow 2, red 3, blue 1 with value 1 show
        /// as 3, 4, 2. The flag lets FlushBonuses restore the base numbers later.
        /// </summary>
        public void ShowPlusAttack(int value, Action callback) {
            hasAttackPlus = true;
            front.UpdateAttacks(Delta.Front.YellowAttack + value, Delta.Front.RedAttack + value, Delta.Front.BlueAttack + value, true, bonusIconAnimDuration, bonusAtqPunchValue, callback);
        }

        /// <summary>
        /// Restores the base attack display if a plus was shown; otherwise it calls back at once,
        /// so callers can always chain on it.
        /// </summary>
        public void FlushBonuses(Action callback) {
            if (hasAttackPlus) {
                hasAttackPlus = false;
                front.UpdateAttacks(Delta.Front.YellowAttack, Delta.Front.RedAttack, Delta.Front.BlueAttack, false, bonusIconAnimDuration, bonusAtqPunchValue, callback);
            } else {
                callback?.Invoke();
            }
        }

        /// <summary>
        /// Shakes for bombAnimDuration with strength 1, then runs the normal death sequence.
        /// </summary>
        public void Bomb(GraveyardUI grave, Action callback) {
            transform.DOShakePosition(bombAnimDuration, 1f).OnComplete(() => {
                Die(grave, callback);
            });
        }

        /// <summary>
        /// Every press restarts the hold timer, and any pending magnifier is stopped so only one
        /// runs.
        /// </summary>
        void IPointerDownHandler.OnPointerDown(PointerEventData eventData) {
            if (magnifierCoroutine != null) {
                StopCoroutine(magnifierCoroutine);
            }
            pointerDownDate = DateTime.Now;
            magnifierCoroutine = StartCoroutine(MagnifierCoroutine());
        }

        /// <summary>
        /// Checks once per frame until the press has lasted millisecondsThreshold, then enlarges
        /// the card once to 1.4 times its resting scale and ends. A dead card is enlarged in place
        /// without being raised in sibling order.
        /// </summary>
        IEnumerator MagnifierCoroutine() {
            while (true) {
                if ((DateTime.Now - pointerDownDate).TotalMilliseconds >= millisecondsThreshold) {
                    if (!isDead) {
                        transform.SetAsLastSibling();
                    }
                    transform.localScale = localScale * 1.4f;
                    break;
                }
                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// Release restores the resting scale. In graveyard mode, a press shorter than 400 ms that
        /// was not a drag counts as a selection. Example: releasing after 250 ms without dragging
        /// selects the card; releasing after 500 ms only shrinks it back.
        /// </summary>
        void IPointerUpHandler.OnPointerUp(PointerEventData eventData) {
            if (magnifierCoroutine != null) {
                StopCoroutine(magnifierCoroutine);
            }
            transform.localScale = localScale;
            if ((DateTime.Now - pointerDownDate).TotalMilliseconds < millisecondsThreshold && graveyardInteraction && !eventData.dragging) {
                graveyardSelectedCallback?.Invoke(this);
            }
        }

        /// <summary>
        /// Leaving the card cancels or undoes magnification but never selects it.
        /// </summary>
        void IPointerExitHandler.OnPointerExit(PointerEventData eventData) {
            if (magnifierCoroutine != null) {
                StopCoroutine(magnifierCoroutine);
            }
            transform.localScale = localScale;
        }
    }
}
