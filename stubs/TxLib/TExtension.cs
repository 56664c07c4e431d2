// Stand-in for Unclassified.TxLib: the XAML markup extension {tx:T Key}, which shows the text of
// a Tx key and follows Tx.DictionaryChanged, so labels change with the language.
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Unclassified.TxLib
{
    /// <summary>
    /// Markup extension for a translated text: <c>{tx:T 'Some.Key'}</c> or <c>{tx:T Key='Some.Key'}</c>.
    /// On a dependency property it gives a one-way binding that updates when the dictionary or
    /// the culture changes; elsewhere it gives the current text, <see cref="Tx.T(string)"/>.
    /// </summary>
    [MarkupExtensionReturnType(typeof(string))]
    public sealed class TExtension : MarkupExtension
    {
        public TExtension()
        {
        }

        public TExtension(string key)
        {
            Key = key;
        }

        [ConstructorArgument("key")]
        public string Key { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var target = serviceProvider?.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget;
            if (Key != null && target?.TargetProperty is DependencyProperty)
            {
                var binding = new Binding(nameof(TxText.Text)) { Source = TxText.For(Key), Mode = BindingMode.OneWay };
                return binding.ProvideValue(serviceProvider);
            }

            return Tx.T(Key ?? string.Empty);
        }
    }

    /// <summary>
    /// Bindable text of one key, raising PropertyChanged on <see cref="Tx.DictionaryChanged"/>.
    /// One instance per key, kept for the program's lifetime (keys are few).
    /// </summary>
    public sealed class TxText : INotifyPropertyChanged
    {
        private static readonly ConcurrentDictionary<string, TxText> Instances = new ConcurrentDictionary<string, TxText>();
        private static readonly PropertyChangedEventArgs TextChangedArgs = new PropertyChangedEventArgs(nameof(Text));

        static TxText()
        {
            Tx.DictionaryChanged += (sender, e) =>
            {
                foreach (var text in Instances.Values)
                    text.PropertyChanged?.Invoke(text, TextChangedArgs);
            };
        }

        private TxText(string key)
        {
            Key = key;
        }

        public static TxText For(string key) => Instances.GetOrAdd(key, k => new TxText(k));

        public string Key { get; }

        public string Text => Tx.T(Key);

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
