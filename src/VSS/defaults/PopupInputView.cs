/*
 * Popup that asks for a line of text. Prepare fills the labels from data. Show opens the popup,
 * stores the submit and cancel callbacks and maps the back button to cancel. The validate button
 * submits the field's text, while the cancel button or the back key cancels; each hides the popup
 * first.
 */
using quarefen.VSS.services;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace quarefen.VSS.defaults {

	[Serializable]
	public class InputPopupViewData{
		public string message;
		public string titleText;
		public string placeholder;
		public string validateText;
	}

	public class  PopupInputView : FormView<InputPopupViewData, string>
	{
		[SerializeField]
		private Button cancelButton;
		[SerializeField]
		private TextMeshProUGUI message;
		[SerializeField]
		private TextMeshProUGUI titleText;
		[SerializeField]
		private Button validateButton;
		[SerializeField]
		private TextMeshProUGUI validateText;
		[SerializeField]
		private TMP_InputField inputField;

		private bool shown;


		private void Awake()
		{
			// shown is false until Show runs, so the popup starts hidden. If Show activates it
			// first, Awake runs at that point and keeps it open.
			gameObject.SetActive(shown);
			if (validateButton)
				validateButton.onClick.AddListener(() => { OnResponseButton(inputField.text); });
			if (cancelButton)
				cancelButton.onClick.AddListener(OnCancelButton);
		}

		private Action<string> onSubmit;
		private Action onCancel;
		private BackButtonService mappedBack;

		public override void Prepare(InputPopupViewData data) {
			if (validateButton)
				validateButton.gameObject.SetActive(true);
			if (cancelButton)
				cancelButton.gameObject.SetActive(true);


			// Empty strings leave the label's current text in place.
			if (titleText && !string.IsNullOrEmpty(data.titleText))
				titleText.text = data.titleText;

			if (message && !string.IsNullOrEmpty(data.message))
				message.text = data.message;

			if (validateText && !string.IsNullOrEmpty(data.validateText))
				validateText.text = data.validateText;

			if (inputField && !string.IsNullOrEmpty(data.placeholder))
				inputField.placeholder.GetComponent<TextMeshProUGUI>().text = data.placeholder;
		}

		private void OnCancelButton()
		{
			Hide();
			onCancel?.Invoke();
		}

		private void OnResponseButton(string response)
		{
			// Hide runs first so that a callback which reopens the popup is not closed right
			// afterwards.
			Hide();
			onSubmit?.Invoke(response);
		}

		public override void Show(Action<string> onSubmit, Action onCancel)
		{
			shown = true;
			

			gameObject.SetActive(true);

			this.onSubmit = onSubmit;
			this.onCancel = onCancel;
			if (Services.Instance != null)
			{
				BackButtonService bbs = Services.Instance.GetService<BackButtonService>();
				// Clearing mappedBack before OnCancelButton keeps Hide from popping a second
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
