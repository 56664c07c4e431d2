/*
 * Lets the user pick a saved .srf file, choose which of its circuits to apply, and copy their
 * name, info and position fields onto the live circuits and sensors that have the same ID. Setting
 * Filepath loads SavedCircuits, and SelectedCircuits filters that list by IsSelected. OK assigns
 * the matched fields and commits each model object in turn while a shared progress bar advances.
 * IsBusy gates all three commands.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Input;
using Gardanix.Utilities;
using Gardanix.Utilities.Services;
using Gardanix.SRF.Diagnostic.Models.SavedState;
using Gardanix.SRF.Diagnostic.Services;
using Gardanix.SRF.Diagnostic.WPF.ViewModels.Interfaces;
using Unclassified.TxLib;

namespace Gardanix.SRF.Diagnostic.WPF.ViewModels
{
	/// <summary>
	/// Viewmodel for <see cref="UI.Windows.LoadTextsWindow"/>.
	/// </summary>
	internal class LoadTextsWindowViewModel : BaseViewModel, ICanCloseViews, IWantToBeNotifiedWhenMyViewHasBeenClosed
	{
		public LoadTextsWindowViewModel(IEnumerable<CircuitViewModel> circuits, SerializationService serializationService, IDialogService dialogService)
		{
			// Copied to an array so the same circuit objects are subscribed below and searched in
			// OK.
			Circuits = circuits?.ToArray() ?? throw new ArgumentNullException(nameof(circuits));

			SerializationService = serializationService ?? throw new ArgumentNullException(nameof(serializationService));
			DialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));

			Title = Tx.T("SRF.Diagnostic.WPF:ViewModels.LoadTextsWindowViewModel.Title");

			Tx.DictionaryChanged += _dictionaryChanged = ( sender, e ) =>
			{
				Title = Tx.T("SRF.Diagnostic.WPF:ViewModels.LoadTextsWindowViewModel.Title");
			};

			// This handler is async void, so loading continues after the Filepath setter returns,
			// and its errors are shown through the dialog service.
			PropertyChanged += async ( sender, e ) =>
			{
				if( e.PropertyName == nameof( Filepath ))
				{
					if( File.Exists(Filepath))
					{
						try
						{
							using( var fs = new FileStream(Filepath, FileMode.Open, FileAccess.Read) )
							{
								var savedState = await SerializationService.DeserializeAsync(fs);

								// Every circuit read from the file starts selected, so OK applies
								// the whole file unless the user deselects some.
								SavedCircuits = savedState.Circuits
									.Select( circuit => new SelectableSavedCircuit(circuit) { IsSelected = true })
									.ToArray();
							}
						}
						catch( InvalidDataException ex ) // <-- Causes when the file content has wrong data. For example, empty string for a key.
						{
							// Faulty content is caught before the general catch to show a more
							// specific message. Both handlers clear the list, so circuits from an
							// earlier file cannot stay selectable.
							this.Log( ex );

							SavedCircuits = new SelectableSavedCircuit[0];
							await DialogService.ShowErrorAsync(ex.ToDetailledString(), Tx.T("SRF.Diagnostic.WPF:ViewModels.LoadTextsWindowViewModel.Error Messages.File to load contains faulty data.Title"), Tx.T("SRF.Diagnostic.WPF:ViewModels.LoadTextsWindowViewModel.Error Messages.File to load contains faulty data.Text"));
						}
						catch( Exception ex )
						{
							this.Log( ex );

							SavedCircuits = new SelectableSavedCircuit[0];
							await DialogService.ShowErrorAsync(ex.ToDetailledString(), Tx.T("SRF.Diagnostic.WPF:ViewModels.LoadTextsWindowViewModel.Error Messages.Open file error.Title"), Tx.T("SRF.Diagnostic.WPF:ViewModels.LoadTextsWindowViewModel.Error Messages.Open file error.Text"));
						}
					}
					else
					{
						// A path that does not exist clears the list without showing an error.
						SavedCircuits = new SelectableSavedCircuit[0];
					}
				}
			};

			foreach( var circuit in Circuits )
			{
				circuit.PropertyChanged += ( sender, e ) =>
				{
					if( e.PropertyName == nameof( CircuitViewModel.IsSelected ))
					{
						OnPropertyChanged(nameof(SelectedCircuits));
					}
					else if( e.PropertyName == nameof( CircuitViewModel.Value ))
					{
						OnPropertyChanged(nameof(Circuits));
						OnPropertyChanged(nameof(SelectedCircuits));
					}
				};
			}

			PickFileToLoadCommand = new RelayCommand(PickFileToLoad, CanPickFileToLoad);
			OKCommand = new RelayCommand(OK, CanOK);
			CancelCommand = new RelayCommand(Cancel, CanCancel);
		}


		public ProgressViewModel ProgressViewModel { get; } = new ProgressViewModel() { Text = Tx.T("SRF.Diagnostic.WPF:ViewModels.LoadTextsWindowViewModel.Progress.Text") };

		async void PickFileToLoad( object parameter )
		{
			try
			{
				// A null or whitespace result is ignored, which leaves Filepath and the loaded
				// list unchanged.
				var filepath = await DialogService.ShowOpenFileDialogAsync(null, null, Tx.T("SRF.Diagnostic.WPF:ViewModels.LoadTextsWindowViewModel.FilePickerDialog.File description") + "|*.srf", null);

				if( !string.IsNullOrWhiteSpace(filepath) )
				{
					Filepath = filepath;
				}
			}
			catch( Exception ex )
			{
				this.Log( ex );
				await DialogService.ShowErrorAsync(ex.ToDetailledString(), Tx.T("SRF.Diagnostic.WPF:ViewModels.LoadTextsWindowViewModel.Error Messages.An error occurred.Title"), Tx.T("SRF.Diagnostic.WPF:ViewModels.LoadTextsWindowViewModel.Error Messages.An error occurred.Text"));
			}
		}

		bool CanPickFileToLoad( object parameter )
		{
			return !IsBusy;
		}

		async void OK( object parameter )
		{
			// Each command's CanExecute returns !IsBusy, so while this flag is set the user cannot
			// pick another file, start OK again or cancel.
			IsBusy = true;
			ProgressViewModel.Progress = 0;
			ProgressViewModel.IsVisible = true;

			try
			{
				double currentProgress = 0;
				// Each selected circuit and each of its sensors counts as one step. For example,
				// two circuits with 3 and 1 sensors give 1 / (2 + 4) = 1/6 per step.
				var progressPerStep = 1.0 / ( SelectedCircuits.Count() + SelectedCircuits.Sum( c => c.Sensors.Length ));
				var progress = new Progress<double>( ( value ) =>
				{
					// Scales a commit's report into its own step slot. With currentProgress at 1/6
					// and a report of 0.5, the bar shows 1/6 + 0.5/6 = 0.25.
					ProgressViewModel.Progress = currentProgress + progressPerStep * value;
				});

				// Loop over all selected circuits from the savedState file.
				foreach( var circuit in SelectedCircuits.ToArray() )
				{
					// Find matching circuit in the viewmodels circuits.
					var foundCircuit = Circuits.FirstOrDefault( c => c.ID == circuit.ID );
					// A saved circuit with no live circuit of the same ID is skipped along with
					// all of its sensors, and its steps are never added to currentProgress.
					if( foundCircuit != null )
					{
						foundCircuit.Name = circuit.Name;
						foundCircuit.Info = circuit.Info;
						foundCircuit.MachineName = circuit.MachineName;
						foundCircuit.MachinePosition = circuit.MachinePosition;
						await foundCircuit.ModelObject.CommitAsync(progress);

						// Advanced only after the commit finishes, so reports from the next commit
						// start at the end of this slot.
						currentProgress += progressPerStep;

						// Find matching sensors in the viewmodels circuits sensors.
						foreach( var sensor in circuit.Sensors )
						{
							var foundSensor = foundCircuit.Sensors.FirstOrDefault( s => s.ID == sensor.ID );
							if( foundSensor != null )
							{
								foundSensor.Name = sensor.Name;
								foundSensor.Position = sensor.Position;
								await foundSensor.ModelObject.CommitAsync(progress);

								currentProgress += progressPerStep;
							}
						}
					}
				}

				// Set explicitly because skipped circuits or sensors leave the accumulated value
				// below 1.
				ProgressViewModel.Progress = 1;
				OnCloseRequested();
				await DialogService.ShowInfoAsync(Tx.T("SRF.Diagnostic.WPF:ViewModels.LoadTextsWindowViewModel.Success Message.Text"), Tx.T("SRF.Diagnostic.WPF:ViewModels.LoadTextsWindowViewModel.Success Message.Title"));
			}
			catch( Exception ex )
			{
				this.Log( ex );
				await DialogService.ShowErrorAsync(ex.ToDetailledString(), Tx.T("SRF.Diagnostic.WPF:ViewModels.LoadTextsWindowViewModel.Error Messages.Load file error.Title"), Tx.T("SRF.Diagnostic.WPF:ViewModels.LoadTextsWindowViewModel.Error Messages.Load file error.Text"));
			}
			finally
			{
				ProgressViewModel.IsVisible = false;
				IsBusy = false;
			}
		}

		bool CanOK( object parameter )
		{
			return !IsBusy;
		}

		void Cancel( object parameter )
		{
			OnCloseRequested();
		}

		bool CanCancel( object parameter )
		{
			return !IsBusy;
		}


		public IEnumerable<CircuitViewModel> Circuits { get; }

		string _filepath;
		public string Filepath
		{
			get => _filepath;
			set
			{
				// Assigning the same path again is ignored, so picking the same file a second time
				// does not reload it.
				if( string.Equals(_filepath, value, StringComparison.Ordinal))
				{
					return;
				}

				_filepath = value;
				OnPropertyChanged( nameof( Filepath ));
			}
		}

		IEnumerable<SelectableSavedCircuit> _savedCircuits = new SelectableSavedCircuit[0];
		public IEnumerable<SelectableSavedCircuit> SavedCircuits
		{
			get => _savedCircuits;
			private set
			{
				// Arrays compare by reference here, so every new array passes, even an empty one,
				// and raises notifications.
				if( Equals(_savedCircuits, value))
				{
					return;
				}

				_savedCircuits = value;
				OnPropertyChanged(nameof(SelectedCircuits));
				OnPropertyChanged(nameof(SavedCircuits));
			}
		}

		/// <summary>
		/// Re-evaluated on each access, so it always reflects the current IsSelected flags.
		/// </summary>
		public IEnumerable<Circuit> SelectedCircuits => SavedCircuits.Where( circuit => circuit.IsSelected ).Select( circuit => circuit.Value );


		public ICommand PickFileToLoadCommand { get; }
		public ICommand OKCommand { get; }
		public ICommand CancelCommand { get; }

		public event EventHandler CloseRequested;
		protected void OnCloseRequested()
		{
			CloseRequested?.Invoke( this, EventArgs.Empty );
		}

		readonly EventHandler _dictionaryChanged;

		/// <summary>
		/// Removes the constructor's handler so the static Tx event no longer references this
		/// viewmodel.
		/// </summary>
		void IWantToBeNotifiedWhenMyViewHasBeenClosed.ViewClosed()
		{
			Tx.DictionaryChanged -= _dictionaryChanged;
		}


		protected SerializationService SerializationService { get; }

		protected IDialogService DialogService { get; }
	}
}
