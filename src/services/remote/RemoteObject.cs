/*
 * Holds one named remote setting: its type, its default kept as text, and its current value.
 * SetDefaultValue parses the text into a typed value without raising OnValueChanged. Assigning
 * Value raises the event only when the new value differs.
 */
using System;

namespace quarefen.services.remote {
    [Serializable]
	public class RemoteObject : quarefen.VSS.Model
	{
		public string name;
		public RemoteSettingsType type;
		public string defaultValue;
		private object val;

		public object Value {
			set {
				// Equals compares the boxed values, so assigning 3 over a stored 3 raises no
				// event.
				if (!Equals (val, value)) {
					val = value;
					if(OnValueChanged != null){
						OnValueChanged ();
					}
				}
			}
		}

		public event Action OnValueChanged;

		/// <summary>
		/// If parsing fails, the value falls back to false or 0. For example, "abc" on an INT
		/// setting stores 0.
		/// </summary>
		public void SetDefaultValue ()
		{
			switch (type) {
			case RemoteSettingsType.BOOL:
				bool tempBool = false;
				bool.TryParse (defaultValue, out tempBool);
				val = tempBool;
				break;
			case RemoteSettingsType.FLOAT:
				float tempFloat = 0;
				float.TryParse (defaultValue, out tempFloat);
				val = tempFloat;
				break;
			case RemoteSettingsType.INT:
				int tempInt = 0;
				int.TryParse (defaultValue, out tempInt);
				val = tempInt;
				break;
			case RemoteSettingsType.STRING:
				val = defaultValue;
				break;
			}
		}

		public int GetInt(){
			// A type mismatch returns -1. Otherwise val must already hold a boxed int from
			// SetDefaultValue or Value before the cast.
			return type == RemoteSettingsType.INT ? (int)val : -1;
		}

		public float GetFloat (){
			// Convert.ToSingle accepts any boxed numeric value, so it does not need an exact
			// float.
			return type == RemoteSettingsType.FLOAT ? Convert.ToSingle(val) : -1;
		}

		public bool GetBool ()
		{
			return type == RemoteSettingsType.BOOL ? (bool)val : false;
		}

		public string GetString(){
			return type == RemoteSettingsType.STRING ? (string)val : string.Empty;
		}
	}
}
