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

		public string Title
		{
			get { return this.title; }
			set { this.SetProperty(ref this.title, value); }
		}

		public bool IsBusy
		{
			get { return this.isBusy; }
			set { this.SetProperty(ref this.isBusy, value); }
		}

		/// <summary>
		/// Sets <see cref="IsBusy"/> until every begun task has been ended with <see cref="EndTask"/>.
		/// </summary>
		public void BeginTask()
		{
			Interlocked.Increment(ref this.taskCount);
			this.IsBusy = true;
		}

		public void EndTask()
		{
			this.IsBusy = Interlocked.Decrement(ref this.taskCount) > 0;
		}
	}
}
