using System.Threading;

namespace Gardanix.Utilities
{
	/// <summary>
	/// Base class for view models: a title and a busy state.
	/// </summary>
	public abstract class BaseViewModel : ObservableObject
	{
		private string title;

		private bool isBusy;

		private int taskCount;

		/// <summary>
		/// Gets or sets the title, for example of the window that shows the view model.
		/// </summary>
		public string Title
		{
			get { return this.title; }
			set { this.SetProperty(ref this.title, value); }
		}

		/// <summary>
		/// Gets or sets whether the view model is working. <see cref="BeginTask"/> and
		/// <see cref="EndTask"/> set it as well.
		/// </summary>
		public bool IsBusy
		{
			get { return this.isBusy; }
			set { this.SetProperty(ref this.isBusy, value); }
		}

		/// <summary>
		/// Marks the start of a task: <see cref="IsBusy"/> becomes <c>true</c> and stays so until
		/// every begun task has been ended with <see cref="EndTask"/>.
		/// </summary>
		public void BeginTask()
		{
			Interlocked.Increment(ref this.taskCount);
			this.IsBusy = true;
		}

		/// <summary>
		/// Marks the end of a task begun with <see cref="BeginTask"/>. <see cref="IsBusy"/>
		/// becomes <c>false</c> when no begun task is left.
		/// </summary>
		public void EndTask()
		{
			this.IsBusy = Interlocked.Decrement(ref this.taskCount) > 0;
		}
	}
}
