using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace Gardanix.SRF.Diagnostic.WPF
{
	/// <summary>
	/// Switches a window's maximize and minimize buttons off and on through its Windows window
	/// style. The window needs a handle, so call them once SourceInitialized has been raised.
	/// </summary>
	public static class WindowExtensions
	{
		private const int GWL_STYLE = -16;

		private const int WS_MAXIMIZEBOX = 0x10000;

		private const int WS_MINIMIZEBOX = 0x20000;

		[DllImport("user32.dll")]
		private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

		[DllImport("user32.dll")]
		private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

		public static void DisableMaximizeButton(this Window window)
		{
			SetStyleFlag(window, WS_MAXIMIZEBOX, false);
		}

		public static void EnableMaximizeButton(this Window window)
		{
			SetStyleFlag(window, WS_MAXIMIZEBOX, true);
		}

		public static void DisableMinimizeButton(this Window window)
		{
			SetStyleFlag(window, WS_MINIMIZEBOX, false);
		}

		public static void EnableMinimizeButton(this Window window)
		{
			SetStyleFlag(window, WS_MINIMIZEBOX, true);
		}

		/// <summary>
		/// Sets or clears one flag of the window style; does nothing while the window has no handle.
		/// </summary>
		private static void SetStyleFlag(Window window, int flag, bool isSet)
		{
			IntPtr handle = new WindowInteropHelper(window).Handle;
			if (handle == IntPtr.Zero)
			{
				return;
			}

			int style = GetWindowLong(handle, GWL_STYLE);
			SetWindowLong(handle, GWL_STYLE, isSet ? style | flag : style & ~flag);
		}
	}
}
