namespace quarefen.VSS.defaults {
	/// <summary>
	/// Which controls a PopupView shows: see PopupView.Prepare.
	/// </summary>
	public enum PopupType {
		alert,
		dialog,
		loading,
		cancelableAlert,
		cancelableDialog,
		cancelableLoading
	}
}
