/*
 * Holds Fody and PropertyChanged weaver version strings as internal constants.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

internal class ProcessedByFody {
	internal const string FodyVersion = "2.3.23.0";
	internal const string PropertyChanged = "2.2.4.0";
}
