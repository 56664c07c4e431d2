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
		/// <inheritdoc/>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Raises <see cref="PropertyChanged"/>. A <c>null</c> name tells bindings that every
		/// property changed.
		/// </summary>
		/// <param name="propertyName">The name of the changed property.</param>
		protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// Stores a new value in a backing field and raises <see cref="PropertyChanged"/> if the
		/// value differs from the stored one.
		/// </summary>
		/// <typeparam name="T">The type of the property.</typeparam>
		/// <param name="field">The backing field.</param>
		/// <param name="value">The new value.</param>
		/// <param name="propertyName">The name of the property.</param>
		/// <returns><c>true</c> if the value changed, otherwise <c>false</c>.</returns>
		protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
		{
			return this.SetProperty(ref field, value, propertyName, null);
		}

		/// <summary>
		/// Stores a new value in a backing field; if the value differs from the stored one, runs
		/// <paramref name="onChanged"/> and then raises <see cref="PropertyChanged"/>.
		/// </summary>
		/// <typeparam name="T">The type of the property.</typeparam>
		/// <param name="field">The backing field.</param>
		/// <param name="value">The new value.</param>
		/// <param name="propertyName">The name of the property.</param>
		/// <param name="onChanged">Runs after the field has been changed.</param>
		/// <returns><c>true</c> if the value changed, otherwise <c>false</c>.</returns>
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
