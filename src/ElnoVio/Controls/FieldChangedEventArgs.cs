/*
 * Event data holding two integers, a field and its value, set once by the constructor and exposed
 * through read-only properties.
 */
using System;


namespace ElnoVio.Controls {
	
	public class FieldChangedEventArgs : EventArgs {
		
		#region Private Fields
	
		int _field;
		int _value;
		
		#endregion
		
		#region Public Properties
	
		public int Field {
			get { return this._field; }
		}
	
		public int Value {
			get { return this._value; }
		}
		
		#endregion
	
		public FieldChangedEventArgs(int field, int value) {
			this._field = field;
			this._value = value;
		}
	
	}
	
}
