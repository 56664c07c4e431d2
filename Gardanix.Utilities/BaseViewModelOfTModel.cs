namespace Gardanix.Utilities
{
	/// <summary>
	/// Base class for view models that present one model object.
	/// </summary>
	public abstract class BaseViewModel<TModel, TModelObject> : BaseViewModel
		where TModelObject : TModel
	{
		protected BaseViewModel(TModelObject model)
		{
			this.ModelObject = model;
		}

		public TModelObject ModelObject { get; }

		public TModel Value => this.ModelObject;
	}
}
