/*
 * Yes/no popup whose buttons depend on a PopupType. Prepare hides every button and the loading
 * indicator, turns on the set that the type calls for, and fills the labels. Show opens the popup,
 * stores the callbacks and maps the back button to cancel. Yes and no submit true or false, while
 * the cancel button or the back key calls onCancel. All of them hide the popup before calling
 * back.
 */
using System;
using quarefen.VSS.services;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace quarefen.VSS.defaults {
	
	[Serializable]
	public class PopupViewData {
		public PopupType popupType;
		public string message;
		public string titleText;
		public string yesText;
		public string noText;
	}

	public class  PopupView : FormView<PopupViewData, bool>
	{
		[SerializeField]
		private Button yesButton;
		[SerializeField]
		private Button noButton;
		[SerializeField]
		private Button cancelButton;
		[SerializeField]
		private TextMeshProUGUI message;
		[SerializeField]
		private TextMeshProUGUI titleText;
		[SerializeField]
		private TextMeshProUGUI okText;
		[SerializeField]
		private TextMeshProUGUI noText;
		[SerializeField]
		private GameObject loading;
		
		private bool shown;


        private void Awake()
        {
			// The popup starts hidden unless Show already ran; Show on an inactive popup triggers
			// Awake after shown is already true.
			gameObject.SetActive(shown);
			if (yesButton)
				yesButton.onClick.AddListener(()=> { OnResponseButton(true); });
			if (noButton)
				noButton.onClick.AddListener(() => { OnResponseButton(false); });
			if (cancelButton)
				cancelButton.onClick.AddListener(OnCancelButton);
		}

        private Action<bool> onSubmit;
		private Action onCancel;
		private BackButtonService mappedBack;

        public override void Prepare(PopupViewData data){
			// Everything is reset first, so a popup reused with another type keeps no buttons from
			// before.
			if (yesButton)
				yesButton.gameObject.SetActive(false);
			if (noButton)
				noButton.gameObject.SetActive(false);
			if (cancelButton)
				cancelButton.gameObject.SetActive(false);
			if (loading)
                loading.SetActive(false);

			// E.g. cancelableDialog shows yes, no and cancel; loading shows only the indicator,
			// which leaves the back key as the only way to cancel.
			switch (data.popupType)
			{
				case PopupType.alert:
					if (yesButton)
                    yesButton.gameObject.SetActive(true);
                break;

				case PopupType.dialog:
                if (yesButton)
					yesButton.gameObject.SetActive(true);
                if (noButton)
					noButton.gameObject.SetActive(true);
				break;

				case PopupType.loading:
                if (loading)
					loading.SetActive(true);
				break;

				case PopupType.cancelableAlert:
                if (yesButton)
					yesButton.gameObject.SetActive(true);
                if (cancelButton)
					cancelButton.gameObject.SetActive(true);
				break;

				case PopupType.cancelableDialog:
                if (yesButton)
					yesButton.gameObject.SetActive(true);
                if (noButton)
					noButton.gameObject.SetActive(true);
                if (cancelButton)
					cancelButton.gameObject.SetActive(true);
				break;

				case PopupType.cancelableLoading:
                if (cancelButton)
					cancelButton.gameObject.SetActive(true);
				if(loading)
				loading.SetActive(true);
				break;
			}

			// Empty strings keep the label's current text.
			if (titleText && !string.IsNullOrEmpty(data.titleText))
				titleText.text = data.titleText;

			if (message && !string.IsNullOrEmpty(data.message))
				message.text = data.message;

			// yesText fills the okText label.
			if (okText && !string.IsNullOrEmpty(data.yesText))
				okText.text = data.yesText;

			if (noText && !string.IsNullOrEmpty(data.noText))
				noText.text = data.noText;
		}

		private void OnCancelButton()
		{
			Hide();
			// Cancel reports through onCancel, never as onSubmit(false).
			onCancel?.Invoke();
		}

		private void OnResponseButton(bool response)
		{
			// Hide runs first so that a callback which reopens the popup is not closed by it.
			Hide();
			onSubmit?.Invoke(response);
		}

        public override void Show(Action<bool> onSubmit, Action onCancel)
		{
			shown = true;
			

			gameObject.SetActive(true);

			this.onSubmit = onSubmit;
			this.onCancel = onCancel;
			if (Services.Instance != null)
			{
				BackButtonService bbs = Services.Instance.GetService<BackButtonService>();
				// Clearing mappedBack before cancelling keeps Hide from popping a second
				// back-button entry.
				bbs?.MapBackButton(() => { mappedBack = null; OnCancelButton(); });
				mappedBack = bbs;
			}
		}

		public override void Hide()
		{
			shown = false;
			// A close by button or by code drops the back action mapped in Show; the back key pops
			// its own.
			mappedBack?.PopLast();
			mappedBack = null;
			gameObject.SetActive(false);
		}
	}
}
