/*
 * Adapts the TxLib translation library's culture setting for data binding: GetLanguages lists the
 * cultures Tx knows plus en-US, and CurrentLanguage reads the current culture from Tx and writes a
 * new one back to it. A change notification for CurrentLanguage is raised both when the property
 * is set and whenever Tx reports a dictionary change.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using Gardanix.SRF.Diagnostic.Requests;
using Gardanix.SRF.Diagnostic.Structures;
using Gardanix.SRF.Diagnostic.WPF.Models;
using Unclassified.TxLib;

namespace Gardanix.SRF.Diagnostic.WPF.Services
{
    internal class LanguageService : System.ComponentModel.INotifyPropertyChanged
    {
        #region Constructor

        /// <inheritdoc />
        public LanguageService()
        {
            // Every dictionary change is announced as a CurrentLanguage change, so bound views
            // read the current culture again.
            Tx.DictionaryChanged += (sender, args) => OnPropertyChanged(nameof(CurrentLanguage));
        }

        #endregion

        #region Methods

        /// <summary>
        /// en-US is always added to the cultures Tx reports, and the list is sorted by culture
        /// name, e.g. de-DE before en-US.
        /// </summary>
        public IEnumerable<Language> GetLanguages() => Tx.AvailableCultures
            .Select(culture => new Language {Culture = culture})
            .Concat(new[]
            {
                new Language {Culture = CultureInfo.GetCultureInfoByIetfLanguageTag("en-US")}
            })
            .OrderBy(l => l.Culture.Name)
            .ToArray();

        #endregion

        #region Properties

        public Language CurrentLanguage
        {
            // Each read builds a new Language from Tx's current thread language, so no value is
            // cached here.
            get => new Language {Culture = CultureInfo.GetCultureInfoByIetfLanguageTag(Tx.CurrentThreadLanguage)};
            set
            {
                if (CurrentLanguage == value)
                    return;

                // A null value is ignored and the culture stays as it is.
                if (value != null)
                {
                    Tx.SetCulture(value.Culture.Name);
                    OnPropertyChanged(nameof(CurrentLanguage));
                }
            }
        }

        #endregion

        #region Implementation: INotifyPropertyChanged

        /// <inheritdoc />
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        ///     Event auslösen
        /// </summary>
        /// <param name="propertyName">Name der geänderten Eigenschaft.</param>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null) => PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));

        #endregion
    }
}
