using System.Windows;
using Gardanix.SRF.Diagnostic.Services;
using Gardanix.SRF.Diagnostic.WPF.Services;
using Gardanix.SRF.Diagnostic.WPF.UI.Windows;
using Gardanix.SRF.Diagnostic.WPF.ViewModels;
using Gardanix.Utilities;
using Gardanix.Utilities.Services;
using Unclassified.TxLib;
using Unity;

namespace Gardanix.SRF.Diagnostic.WPF
{
	/// <summary>
	/// The program's start: loads the Tx dictionary, builds the Unity container and shows the main
	/// window; on exit it disposes the services.
	/// </summary>
	public partial class App : Application
	{
		private IUnityContainer container;

		private MainWindowViewModel mainWindowViewModel;

		/// <summary>
		/// Gets whether this is a release build; debug-only elements hide themselves then.
		/// </summary>
#if DEBUG
		public static bool IsReleaseBuild => false;
#else
		public static bool IsReleaseBuild => true;
#endif

		protected override void OnStartup(StartupEventArgs e)
		{
			base.OnStartup(e);

			using (var stream = typeof(App).Assembly.GetManifestResourceStream("Gardanix.SRF.Diagnostic.WPF.Dictionary.txd"))
			{
				Tx.LoadFromStream(stream);
			}

			// Called on the UI thread, so the helper takes the UI dispatcher.
			DispatcherHelper.Initialize();

			// One instance each of the services; view models and the device core's services are
			// resolved anew every time.
			this.container = new UnityContainer();
			this.container.RegisterSingleton<ICommunicationService, CommunicationService>();
			this.container.RegisterSingleton<LanguageService>();
			var dialogService = new DialogService();
			this.container.RegisterInstance<IDialogService>(dialogService);
			this.container.RegisterInstance<ISimpleDialogService>(dialogService);

			this.mainWindowViewModel = this.container.Resolve<MainWindowViewModel>();
			this.MainWindow = new MainWindow { DataContext = this.mainWindowViewModel };
			this.MainWindow.Show();
		}

		protected override void OnExit(ExitEventArgs e)
		{
			this.mainWindowViewModel?.Dispose();

			var communicationService = this.container?.Resolve<ICommunicationService>();
			if (communicationService?.IsConnected == true)
			{
				communicationService.Disconnect();
			}

			// Disposes the single instances, the communication service among them.
			this.container?.Dispose();

			base.OnExit(e);
		}
	}
}
