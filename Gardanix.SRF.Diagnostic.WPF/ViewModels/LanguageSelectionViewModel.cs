/*
 * Mirrors the current language of a LanguageService for a selection panel and holds no language
 * state of its own. SelectedLanguage reads and writes the service directly. When the service
 * reports a CurrentLanguage change, that is re-raised as a SelectedLanguage change, so bindings
 * follow switches made elsewhere.
 */
using System;
using System.Collections.Generic;
using Gardanix.Utilities;
using Gardanix.SRF.Diagnostic.WPF.Models;
using Gardanix.SRF.Diagnostic.WPF.Services;
using Unclassified.TxLib;

namespace Gardanix.SRF.Diagnostic.WPF.ViewModels
{
	/// <summary>
	/// Viewmodel for <see cref="UI.Panels.LanguageSelection"/>.
	/// </summary>
	internal class LanguageSelectionViewModel : BaseViewModel
	{
		public LanguageSelectionViewModel(LanguageService languageService)
		{
			LanguageService = languageService ?? throw new ArgumentNullException(nameof(languageService));
			AvailableLanguages = languageService.GetLanguages();

			languageService.PropertyChanged += ( sender, e ) =>
			{
				if( e.PropertyName == nameof( LanguageService.CurrentLanguage ))
				{
					OnPropertyChanged( nameof( SelectedLanguage ));
				}
			};
		}


		public IEnumerable<Language> AvailableLanguages { get; }

		public Language SelectedLanguage
		{
			get => LanguageService.CurrentLanguage;
			set
			{
				// Re-selecting the current language returns early, without writing to the service
				// or raising a notification.
				if( SelectedLanguage == value )
				{
					return;
				}

				LanguageService.CurrentLanguage = value;
				OnPropertyChanged(nameof(SelectedLanguage));
			}
		}

		public LanguageService LanguageService { get; }
	}
}
