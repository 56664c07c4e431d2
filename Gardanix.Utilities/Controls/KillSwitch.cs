using System.Windows;
using System.Windows.Media;

namespace Gardanix.Controls.WPF
{
	/// <summary>
	/// An emergency stop switch: a yellow square whose button is red when triggered, grey when released.
	/// </summary>
	public class KillSwitch : FrameworkElement
	{
		public static readonly DependencyProperty IsTriggeredProperty =
			DependencyProperty.Register(nameof(IsTriggered), typeof(bool), typeof(KillSwitch), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));

		public bool IsTriggered
		{
			get { return (bool)this.GetValue(IsTriggeredProperty); }
			set { this.SetValue(IsTriggeredProperty, value); }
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
			double size = System.Math.Min(this.RenderSize.Width, this.RenderSize.Height);
			var center = new Point(this.RenderSize.Width / 2, this.RenderSize.Height / 2);
			var pen = new Pen(Brushes.DimGray, 1);

			drawingContext.DrawRectangle(Brushes.Gold, pen, new Rect(center.X - size / 2 + 0.5, center.Y - size / 2 + 0.5, size - 1, size - 1));
			drawingContext.DrawEllipse(this.IsTriggered ? Brushes.Red : Brushes.Gray, pen, center, size * 0.35, size * 0.35);
		}
	}
}
