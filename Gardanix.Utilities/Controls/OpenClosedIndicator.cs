using System.Windows;
using System.Windows.Media;

namespace Gardanix.Controls.WPF
{
	/// <summary>
	/// A round lamp showing whether something, e.g. a guard door, is open (red) or closed (green).
	/// </summary>
	public class OpenClosedIndicator : FrameworkElement
	{
		public static readonly DependencyProperty IsOpenProperty =
			DependencyProperty.Register(nameof(IsOpen), typeof(bool), typeof(OpenClosedIndicator), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));

		public bool IsOpen
		{
			get { return (bool)this.GetValue(IsOpenProperty); }
			set { this.SetValue(IsOpenProperty, value); }
		}

		/// <summary>
		/// Asks for 16 × 16 unless Width and Height say otherwise.
		/// </summary>
		protected override Size MeasureOverride(Size availableSize)
		{
			return new Size(16, 16);
		}

		protected override void OnRender(DrawingContext drawingContext)
		{
			double radius = System.Math.Min(this.RenderSize.Width, this.RenderSize.Height) / 2;
			drawingContext.DrawEllipse(this.IsOpen ? Brushes.Red : Brushes.LimeGreen, new Pen(Brushes.DimGray, 1), new Point(this.RenderSize.Width / 2, this.RenderSize.Height / 2), radius - 0.5, radius - 0.5);
		}
	}
}
