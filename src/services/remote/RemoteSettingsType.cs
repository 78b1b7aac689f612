namespace quarefen.services.remote {
	/// <summary>
	/// The type a RemoteObject parses its values as.
	/// </summary>
	public enum RemoteSettingsType {
		BOOL,
		FLOAT,
		INT,
		STRING
	}
}
