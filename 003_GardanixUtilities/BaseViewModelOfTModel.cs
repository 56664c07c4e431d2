namespace Gardanix.Utilities
{
	/// <summary>
	/// Base class for view models that present one model object.
	/// </summary>
	/// <typeparam name="TModel">The type under which the model object is offered as <see cref="Value"/>.</typeparam>
	/// <typeparam name="TModelObject">The type of the model object.</typeparam>
	public abstract class BaseViewModel<TModel, TModelObject> : BaseViewModel
		where TModelObject : TModel
	{
		/// <summary>
		/// Creates a view model for <paramref name="model"/>.
		/// </summary>
		/// <param name="model">The model object.</param>
		protected BaseViewModel(TModelObject model)
		{
			this.ModelObject = model;
		}

		/// <summary>
		/// Gets the model object.
		/// </summary>
		public TModelObject ModelObject { get; }

		/// <summary>
		/// Gets the model object as <typeparamref name="TModel"/>.
		/// </summary>
		public TModel Value => this.ModelObject;
	}
}
