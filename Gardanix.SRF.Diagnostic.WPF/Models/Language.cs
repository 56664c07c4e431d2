using System.Globalization;

namespace Gardanix.SRF.Diagnostic.WPF.Models
{
	/// <summary>
	/// A language the user can choose. Two languages are equal when their cultures are equal.
	/// </summary>
	public class Language
	{
		/// <summary>
		/// Gets or sets the culture of the language.
		/// </summary>
		public CultureInfo Culture { get; set; }

		/// <inheritdoc />
		public override bool Equals(object obj)
		{
			return obj is Language other && Equals(this.Culture, other.Culture);
		}

		/// <inheritdoc />
		public override int GetHashCode()
		{
			return this.Culture?.GetHashCode() ?? 0;
		}

		public static bool operator ==(Language left, Language right)
		{
			return ReferenceEquals(left, null) ? ReferenceEquals(right, null) : left.Equals(right);
		}

		public static bool operator !=(Language left, Language right)
		{
			return !(left == right);
		}
	}
}
