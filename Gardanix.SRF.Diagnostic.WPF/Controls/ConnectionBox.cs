using System.Windows;
using System.Windows.Media;

namespace Gardanix.SRF.Diagnostic.WPF.Controls
{
	/// <summary>
	/// Shows a connection box with its two contacts, each red when open and green when closed.
	/// </summary>
	public class ConnectionBox : FrameworkElement
	{
		public static readonly DependencyProperty IsContact1OpenProperty =
			DependencyProperty.Register(nameof(IsContact1Open), typeof(bool), typeof(ConnectionBox), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));

		public static readonly DependencyProperty IsContact2OpenProperty =
			DependencyProperty.Register(nameof(IsContact2Open), typeof(bool), typeof(ConnectionBox), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));

		/// <summary>
		/// Gets or sets whether the first contact is open.
		/// </summary>
		public bool IsContact1Open
		{
			get { return (bool)this.GetValue(IsContact1OpenProperty); }
			set { this.SetValue(IsContact1OpenProperty, value); }
		}

		/// <summary>
		/// Gets or sets whether the second contact is open.
		/// </summary>
		public bool IsContact2Open
		{
			get { return (bool)this.GetValue(IsContact2OpenProperty); }
			set { this.SetValue(IsContact2OpenProperty, value); }
		}

		/// <inheritdoc />
		protected override Size MeasureOverride(Size availableSize)
		{
			return new Size(16, 20);
		}

		/// <summary>
		/// Draws a grey box with one circle per contact, the first above the second.
		/// </summary>
		protected override void OnRender(DrawingContext drawingContext)
		{
			double width = this.RenderSize.Width;
			double height = this.RenderSize.Height;
			double radius = System.Math.Min(width, height / 2) * 0.3;
			var pen = new Pen(Brushes.DimGray, 1);

			drawingContext.DrawRectangle(Brushes.LightGray, pen, new Rect(0.5, 0.5, System.Math.Max(width - 1, 0), System.Math.Max(height - 1, 0)));
			drawingContext.DrawEllipse(this.IsContact1Open ? Brushes.Red : Brushes.LimeGreen, pen, new Point(width / 2, height / 4), radius, radius);
			drawingContext.DrawEllipse(this.IsContact2Open ? Brushes.Red : Brushes.LimeGreen, pen, new Point(width / 2, height * 3 / 4), radius, radius);
		}
	}
}
