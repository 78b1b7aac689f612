/*
 * Drives a CanvasGroup from the public alpha field. Depending on updateMode, Update applies alpha
 * every frame, only when it changes, or not at all, leaving it to SetAlpha. Fades run as
 * coroutines on unscaled time and write alpha directly. Any alpha above zero makes the group
 * interactable and raycast-blocking. The panel also runs in the editor, where Update applies alpha
 * but skips OnUpdate.
 */
using System;
using System.Collections;
using UnityEngine;

namespace quarefen.tools.ui
{
	[ExecuteInEditMode]
	[RequireComponent(typeof(CanvasGroup))]
	public class HideablePanel : MonoBehaviour
	{
		private CanvasGroup group;
		public bool IsShown { get; private set; }
		public bool hideOnAwake;
		public float awakeHideDelay;

		[Range(0f, 1f)]
		public float alpha = 1f;
		private float lastAlpha;
		public UpdateMode updateMode = UpdateMode.Lazy;
		public enum UpdateMode {
			EveryFrame,
			Lazy,
			OnDemand
		}
		public void OnEnable()
		{
			group = GetComponent<CanvasGroup>();
			if (hideOnAwake)
			{
				// With a delay, the panel stays visible and then fades out over one second;
				// IsShown is already false in the meantime.
				if (awakeHideDelay!= 0)
				{
					StartCoroutine(DelayFunction(awakeHideDelay, () => { FadeOut(1.0f); }));
				}
				else { 
					alpha = 0f;
				UpdateAlpha();
				}
			}
			IsShown = !hideOnAwake;
			lastAlpha = alpha;
		}

		private IEnumerator DelayFunction(float delay, Action function)
		{
			yield return new WaitForSeconds(delay);
			function();
		}
		public void Update()
		{
			switch (updateMode)
			{
				case UpdateMode.Lazy:
					if (lastAlpha != alpha)
					{
						UpdateAlpha();
						lastAlpha = alpha;
					}
					break;
				case UpdateMode.EveryFrame:
					UpdateAlpha();
					break;
			}
			if (Application.isPlaying)
			{
				OnUpdate();
			}
		}

		protected virtual void OnUpdate() { }
		
		public void UpdateAlpha()
		{
			if (alpha == 0)
			{
				group.interactable = false;
				group.blocksRaycasts = false;
			}
			else
			{
				group.interactable = true;
				group.blocksRaycasts = true;
			}

			group.alpha = alpha;
		}

		public void SetAlpha(float alpha)
		{
			this.alpha = alpha;
			if (updateMode == UpdateMode.OnDemand) UpdateAlpha();
		}

		public void FadeIn(float time)
		{
			IsShown = true;
			StopAllCoroutines();
			if (alpha == 1) return;
			// The fade always starts from 0, so a panel at 0.6 jumps to 0 first.
			StartCoroutine(FadeCoroutine(0, 1, time));

		}

		private IEnumerator FadeCoroutine(float start, float end, float fadeTime)
		{
			// A zero time sets the end value at once and avoids dividing by zero.
			if(fadeTime == 0)
			{
				alpha = end;
				UpdateAlpha();
				yield break;
			}
			float time = 0;

			while (time < fadeTime)
			{
				time += Time.unscaledDeltaTime;
				// E.g. fadeTime 0.5 with 0.2 s frames gives 0.4, then 0.8, then t of 1.2, which
				// Lerp clamps to the end value.
				alpha = Mathf.Lerp(start, end, time/ fadeTime);
				UpdateAlpha();
				yield return new WaitForEndOfFrame();
			}
		}

		public void FadeOut(float time)
		{
			IsShown = false;
			StopAllCoroutines();
			if (alpha == 0) return;
			StartCoroutine(FadeCoroutine(1, 0, time));
		}

		public virtual void Show()
		{
			alpha = 1;
			IsShown = true;
			UpdateAlpha();
		}

		public virtual void Hide()
		{
			IsShown = false;
			alpha = 0;
			UpdateAlpha();
		}

		public void SetInteractable(bool interactable)
		{
			group.interactable = interactable;
		}
	}
}
