/*
 * Shows one Delta piece in 3D. It flips and turns child transforms with DOTween and follows drags
 * relayed by the input handler as world-space deltas. At drag start it records the current
 * position and local rotation and starts a per-frame coroutine. OnDrag adds to the target position
 * and sets a tilt toward the movement. The coroutine moves the object and eases the tilt, and
 * OnEndDrag stops it and snaps the rotation back. The R and F keys in Update cycle the color
 * orientation and toggle the flip.
 */
using DG.Tweening;
using UnityEngine;
using quarefen.jalrolix.commons.models;
using UnityEngine.EventSystems;
using System;
using System.Collections;

namespace quarefen.jalrolix.game.graphic
{
    public class DeltaGraphic : MonoBehaviour, IDraggable
    {
        [Header("Appearance")]
        [SerializeField] Delta delta;

        [Header("Flip")]
        [SerializeField] Transform flipTransform;
        [SerializeField,Range(0,1)] float flipDuration;
        [SerializeField] bool flipped;

        [Header("Rotate")]
        [SerializeField] DeltaColor currentColorOrientation = DeltaColor.Blue;
        [SerializeField] Transform rotateTransform;
        [SerializeField,Range(0,1)] float rotateDuration;


        [Header("Drag Params")]
        [Range(0, 1), SerializeField] float smoothTime = .1f;
        [Range(0, 1), SerializeField] float rotationSlerp = .1f;
        [SerializeField] bool smoothDrag;
        private Vector3 targetPosition;
        private Coroutine dragCoroutine;
        private Quaternion targetRotation;
        private Quaternion initialRotation;
        
        public void Init(Delta delta)
        {
            this.delta = delta;
        }
        public void Flip()
        {
            flipped = !flipped;
            // When flipped is true, the flip transform tweens to 0 degrees about local z. When it
            // is false, it tweens to 180 degrees.
            flipTransform.DOLocalRotate(flipped ? Vector3.forward * 0f : Vector3.forward * 180f, flipDuration);
        }

        void RotateTest()
        {
            // This steps the enum's integer value and wraps it modulo the number of members, so
            // the highest value goes back to 0.
            currentColorOrientation = (DeltaColor)(((int)currentColorOrientation + 1) % Enum.GetValues(typeof(DeltaColor)).Length);
            Rotate(currentColorOrientation);
        }

        public void Rotate(DeltaColor deltaColor)
        {
            currentColorOrientation = deltaColor;
            // Each color is a 120-degree step about local y: Blue 0, Yellow 120, Red 240. Any
            // other value starts no tween but is still stored as the current orientation.
            switch (deltaColor)
            {
                case DeltaColor.Blue:
                    rotateTransform.DOLocalRotate(Vector3.zero, rotateDuration);
                    break;
                case DeltaColor.Yellow:
                    rotateTransform.DOLocalRotate(Vector3.up * 120f, rotateDuration);
                    break;
                case DeltaColor.Red:
                    rotateTransform.DOLocalRotate(Vector3.up * 240f, rotateDuration);
                    break;
            }
        }


        public void OnBeginDrag(PointerEventData eventData, Vector3 mouseWorld)
        {
            // The target starts at the current position, so later deltas add up from where the
            // piece actually sits.
            targetPosition = transform.position;
            initialRotation = transform.localRotation;
            dragCoroutine = StartCoroutine(DragUpdate());
        }

        public void OnDrag(PointerEventData eventData, Vector3 deltaPositionWorld)
        {
            targetPosition += deltaPositionWorld;

            // World deltas per event are small, so they are scaled up to make the tilt visible. A
            // move of 0.1 along x gives a -30 degree z component before the direction is converted
            // to local space.
            deltaPositionWorld *= 300;
            targetRotation =  Quaternion.Euler(transform.InverseTransformDirection(deltaPositionWorld.z, 0, -deltaPositionWorld.x));
            // This writes the quaternion's raw y component, not an Euler angle.
            targetRotation.y = 0;
        }

        public void OnEndDrag(PointerEventData eventData, Vector3 mouseWorld)
        {
            // The position stays where the coroutine last put it. Only the tilt is undone.
            StopCoroutine(dragCoroutine);
            transform.localRotation = initialRotation;
        }

        IEnumerator DragUpdate()
        {
            Vector3 vel = Vector3.zero;

            while (true)
            {
                // Yielding a value pauses the loop until the next frame, so the body runs once per
                // frame until it is stopped.
                yield return true;

                if (smoothDrag)
                {
                    transform.position = Vector3.SmoothDamp(transform.position, targetPosition, ref vel, smoothTime);
                }
                else
                {
                    transform.position = targetPosition;
                }

                transform.localRotation = Quaternion.Slerp(transform.localRotation, initialRotation * targetRotation, rotationSlerp);
                // The tilt is cleared after every frame, so it fades back toward initialRotation
                // once drag events stop arriving. Each Slerp covers the rotationSlerp fraction of
                // the remaining angle, 10% by default.
                targetRotation = Quaternion.identity;
            }
        }        

        private void Update()
        {
            if(Input.GetKeyDown(KeyCode.R))
            {
                RotateTest();
            }
            if(Input.GetKeyDown(KeyCode.F))
            {
                Flip();
            }
        }
    }
}
