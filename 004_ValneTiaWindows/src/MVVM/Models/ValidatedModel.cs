using System;
using System.Collections.Generic;
using System.ComponentModel;
using ValneTia.MVVM;

namespace ValneTia.Windows.MVVM.Models
{
	/// <summary>
	/// A validated Model, which implements IDataErrorInfo.
	/// Also exposes the IsValid property to quickly evaluate if all properties contain valid values.
	/// Use the ValidatedProperties property to add a validation method for a property.
	/// </summary>
	public class ValidatedModel : PropertyNotifyingObjectBase, IDataErrorInfo
	{
		private string lastError;

		/// <summary>
		/// Initializes a new instance of the <see cref="ValidatedModel"/> class.
		/// </summary>
		public ValidatedModel()
			: base()
		{
			this.ValidatedProperties = new Dictionary<string, Func<string>>();
			lastError = null;
		}

		#region Properties
		protected Dictionary<string, Func<string>> ValidatedProperties { get; set; }

		/// <summary>
		/// Gets the last error message found while evaluating IsValid.
		/// </summary>
		/// <value>The last validation error message.</value>
		public string Error
		{
			get { return this.lastError; }
			private set { this.lastError = value; }
		}

		public string this[string propertyName]
		{
			// An unregistered property name throws KeyNotFoundException.
			get { return this.ValidatedProperties[propertyName]() ?? null; }
		}

		/// <summary>
		/// Gets a value indicating whether this model is valid.
		/// </summary>
		/// <value><c>true</c> if this model is valid; otherwise, <c>false</c>.</value>
		public bool IsValid
		{
			// Stops at the first failing property, so Error holds only that message; when
			// everything passes, Error ends up null.
			get
			{
				bool valid = true;
				foreach (var prop in ValidatedProperties)
				{
					lastError = prop.Value();
					if (lastError != null)
					{
						valid = false;
						break;
					}
				}

				return valid;
			}
		}
		#endregion
	}
}
