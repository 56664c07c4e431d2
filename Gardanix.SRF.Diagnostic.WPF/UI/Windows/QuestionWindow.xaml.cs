using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Gardanix.SRF.Diagnostic.WPF.UI.Windows
{
	/// <summary>
	/// Asks a question with one button per answer; <see cref="ChosenIndex"/> tells which was
	/// clicked.
	/// </summary>
	public partial class QuestionWindow : Window
	{
		/// <param name="message">The question.</param>
		/// <param name="answers">The answers in their order: title and explaining text.</param>
		/// <param name="title">The window title.</param>
		/// <param name="headline">The headline above the question.</param>
		public QuestionWindow(string message, Dictionary<string, string> answers, string title, string headline)
		{
			this.InitializeComponent();

			this.Title = title;
			this.HeadlineText.Text = headline;
			this.MessageText.Text = message;
			this.AnswersList.ItemsSource = answers.Select((answer, index) => new Answer { Index = index, Title = answer.Key, Text = answer.Value }).ToArray();
		}

		/// <summary>
		/// Gets the index of the chosen answer, or -1 while none was chosen.
		/// </summary>
		public int ChosenIndex { get; private set; } = -1;

		private void AnswerButton_Click(object sender, RoutedEventArgs e)
		{
			this.ChosenIndex = ((Answer)((FrameworkElement)sender).DataContext).Index;
			this.DialogResult = true;
		}

		/// <summary>
		/// One answer as its button shows it.
		/// </summary>
		public class Answer
		{
			public int Index { get; set; }

			public string Title { get; set; }

			public string Text { get; set; }
		}
	}
}
