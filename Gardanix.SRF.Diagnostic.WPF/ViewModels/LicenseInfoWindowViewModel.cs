using System;
using System.IO;
using Gardanix.SRF.Diagnostic.WPF.ViewModels.Interfaces;
using Gardanix.Utilities;
using Unclassified.TxLib;

namespace Gardanix.SRF.Diagnostic.WPF.ViewModels
{
	/// <summary>
	/// Viewmodel for the license info window.
	/// </summary>
	internal class LicenseInfoWindowViewModel : BaseViewModel, IWantToBeNotifiedWhenMyViewHasBeenClosed
	{
		public LicenseInfoWindowViewModel()
		{
			// The licence text is read from the embedded resource only on the first access to
			// Text, then cached.
			_licenseInfoText = new Lazy<string>( () =>
			{
				using( var stream = GetType().Assembly.GetManifestResourceStream("Gardanix.SRF.Diagnostic.WPF.3rdPartyLicenses.txt") )
				using( var reader = new StreamReader(stream) )
				{
					return reader.ReadToEnd();
				}
			});

			Title = Tx.T("SRF.Diagnostic.WPF:ViewModels.LicenseInfoWindowViewModel.Title");

			// Re-translates the title on every dictionary change, so an open window follows a
			// language switch; the handler is removed when the window has been closed.
			Tx.DictionaryChanged += _dictionaryChanged = ( sender, e ) =>
			{
				Title = Tx.T("SRF.Diagnostic.WPF:ViewModels.LicenseInfoWindowViewModel.Title");
			};
		}

		readonly Lazy<string> _licenseInfoText;
		public string Text => _licenseInfoText.Value;

		readonly EventHandler _dictionaryChanged;

		void IWantToBeNotifiedWhenMyViewHasBeenClosed.ViewClosed()
		{
			Tx.DictionaryChanged -= _dictionaryChanged;
		}
	}
}
