using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Gardanix.Utilities
{
	/// <summary>
	/// Base class for objects that notify bindings of changed properties.
	/// </summary>
	public abstract class ObservableObject : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
		{
			return this.SetProperty(ref field, value, propertyName, null);
		}

		/// <summary>
		/// If the value changed, runs <paramref name="onChanged"/>, then raises <see cref="PropertyChanged"/>.
		/// </summary>
		protected bool SetProperty<T>(ref T field, T value, string propertyName, Action onChanged)
		{
			if (EqualityComparer<T>.Default.Equals(field, value))
				return false;

			field = value;
			onChanged?.Invoke();
			this.OnPropertyChanged(propertyName);
			return true;
		}
	}
}
