using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;


namespace ElnoVio.Controls {
	
	/// <summary>
	/// An IPv4 address entry: four number fields separated by dots.
	/// </summary>
	public class IPAddressControl : UserControl {
		
		#region Private Fields
	
		const int FieldWidth = 33;
		const int DotWidth = 6;
	
		TextBox[] _fields = new TextBox[4];
		
		#endregion
		
		#region Public Events
	
		/// <summary>
		/// Raised when the number in a field changes; Field is the field's index from 0 to 3.
		/// </summary>
		public event EventHandler<FieldChangedEventArgs> FieldChanged;
		
		#endregion
	
		public IPAddressControl() {
			for (int i = 0; i < this._fields.Length; i++) {
				if (i > 0) {
					Label dot = new Label();
					dot.Text = ".";
					dot.TextAlign = ContentAlignment.BottomCenter;
					dot.Location = new Point(i * (FieldWidth + DotWidth) - DotWidth, 0);
					dot.Size = new Size(DotWidth, 20);
					this.Controls.Add(dot);
				}
				TextBox field = new TextBox();
				field.MaxLength = 3;
				field.TextAlign = HorizontalAlignment.Center;
				field.Location = new Point(i * (FieldWidth + DotWidth), 0);
				field.Size = new Size(FieldWidth, 20);
				field.Tag = i;
				field.KeyPress += this.OnFieldKeyPress;
				field.TextChanged += this.OnFieldTextChanged;
				this._fields[i] = field;
				this.Controls.Add(field);
			}
		}
		
		#region Public Properties
	
		/// <summary>
		/// The address as "a.b.c.d". Setting it fills the four fields from such text.
		/// </summary>
		public override string Text {
			get { return string.Join(".", this._fields.Select(field => field.Text)); }
			set {
				string[] parts = (value ?? string.Empty).Split('.');
				for (int i = 0; i < this._fields.Length; i++) {
					this._fields[i].Text = i < parts.Length ? parts[i] : string.Empty;
				}
			}
		}
		
		#endregion
		
		#region Public Methods
	
		/// <summary>
		/// Empties the four fields.
		/// </summary>
		public void Clear() {
			foreach (TextBox field in this._fields) {
				field.Text = string.Empty;
			}
		}
		
		#endregion
		
		#region Private Methods
	
		void OnFieldKeyPress(object sender, KeyPressEventArgs e) {
			// A field takes digits only.
			e.Handled = !char.IsDigit(e.KeyChar) && !char.IsControl(e.KeyChar);
		}
	
		void OnFieldTextChanged(object sender, EventArgs e) {
			TextBox field = (TextBox)sender;
			int value;
			if (this.FieldChanged != null && int.TryParse(field.Text, NumberStyles.None, CultureInfo.InvariantCulture, out value)) {
				this.FieldChanged(this, new FieldChangedEventArgs((int)field.Tag, value));
			}
		}
		
		#endregion
	
	}
	
}
