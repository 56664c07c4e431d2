/*
 * Runs one background loop per Start call. In every cycle the loop reads the device type once and
 * the circuit lengths anew, and refreshes each sensor. It then compares each circuit's reported
 * sensor count with its configured length and reports the results through events. Before each
 * request it checks the pause predicate and the cancellation token, so a caller can hold the loop,
 * and Stop ends it at the next check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Gardanix.SRF.Diagnostic.Core;
using Gardanix.SRF.Diagnostic.Enumerations;
using Gardanix.SRF.Diagnostic.Models;
using Gardanix.SRF.Diagnostic.Requests;
using Gardanix.SRF.Diagnostic.Results;
using Gardanix.SRF.Diagnostic.Structures;
using Gardanix.Utilities;

namespace Gardanix.SRF.Diagnostic.Services
{
	/// <summary>
	/// Refreshes the live data of the circuits' sensors in turn, checks the detected sensor counts
	/// against the configuration and, on SCR devices, reads the service data and counters. The
	/// awaits keep the caller's context, so started on the UI thread the models change there.
	/// </summary>
	public class DataRefreshService : IDisposable
	{
		/// <summary>
		/// Wait after each full cycle, whether the cycle succeeded or failed.
		/// </summary>
		private static readonly TimeSpan CycleDelay = TimeSpan.FromMilliseconds(500);
		/// <summary>
		/// How often the pause predicate is polled while it holds the loop.
		/// </summary>
		private static readonly TimeSpan PauseDelay = TimeSpan.FromMilliseconds(100);

		private readonly Circuit[] _circuits;
		private readonly Func<bool> _shouldPauseFunction;
		private readonly ICommunicationService _communicationService;
		private readonly ScrServiceDataService _scrServiceDataService;
		/// <summary>
		/// Non-null while a loop runs and used by Start and Stop as the running flag. Each loop
		/// keeps its own token, so the old loop still ends after Stop even if a later Start creates
		/// a new source.
		/// </summary>
		private CancellationTokenSource _cancellationTokenSource;

		public DataRefreshService(IEnumerable<Circuit> circuits, Func<bool> shouldPauseFunction, ICommunicationService communicationService, ScrServiceDataService scrServiceDataService)
		{
			_circuits = circuits?.ToArray() ?? throw new ArgumentNullException(nameof(circuits));
			_shouldPauseFunction = shouldPauseFunction ?? throw new ArgumentNullException(nameof(shouldPauseFunction));
			_communicationService = communicationService ?? throw new ArgumentNullException(nameof(communicationService));
			_scrServiceDataService = scrServiceDataService ?? throw new ArgumentNullException(nameof(scrServiceDataService));
		}

		public event EventHandler<ScrServiceData> ScrServiceDataReceived;

		public event EventHandler<ScrCountsResult> ScrCountsReceived;

		public event EventHandler<SensorCountMismatchEventArgs> SensorCountMismatchDetected;

		/// <summary>
		/// The seconds the device reports without valid data.
		/// </summary>
		public event EventHandler<byte> InvalidDataTimeReceived;

		public void Start()
		{
			if (_cancellationTokenSource != null)
				return;

			_cancellationTokenSource = new CancellationTokenSource();
			// Not awaited. RunAsync logs its non-cancellation errors and swallows cancellation
			// itself.
			_ = RunAsync(_cancellationTokenSource.Token);
		}

		public void Stop()
		{
			_cancellationTokenSource?.Cancel();
			// Clearing the field lets a later Start begin a fresh loop.
			_cancellationTokenSource = null;
		}

		public void Dispose() => Stop();

		private async Task RunAsync(CancellationToken token)
		{
			// Cached across cycles, so the device type is read only in the first cycle that
			// reaches that request.
			Device? device = null;
			try
			{
				while (!token.IsCancellationRequested)
				{
					try
					{
						await WaitWhilePausedAsync(token);
						// The circuit lengths may be written while this runs, so they are read in every cycle.
						device = device ?? (Device)await _communicationService.GetByteAsync(new DeviceTypeReadRequest());
						byte[] circuitLengths = await _communicationService.GetBytesAsync(new CircuitLengthsReadRequest());

						// Each circuit's sensors are copied with ToArray, so the enumeration is
						// not disturbed if the collection changes during an await.
						foreach (var sensor in _circuits.SelectMany(circuit => circuit.Sensors.ToArray()))
						{
							await WaitWhilePausedAsync(token);
							try
							{
								// A failing sensor only logs a warning and the remaining sensors
								// still refresh. Cancellation passes through and ends the loop.
								await sensor.RefreshDataAsync();
							}
							catch (Exception ex) when (!(ex is OperationCanceledException))
							{
								this.Log(ex, LogLevel.Warning);
							}
						}

						bool mismatchDetected = false;
						foreach (var circuit in _circuits)
						{
							await WaitWhilePausedAsync(token);
							byte count = await _communicationService.GetByteAsync(new SensorCountReadRequest { CircuitID = circuit.ID });
							// ElementAtOrDefault yields 0 past the end of the array. For example,
							// circuit 3 with lengths {2,4} counts as a mismatch unless it reports
							// 0 sensors.
							mismatchDetected |= count != circuitLengths.ElementAtOrDefault(circuit.ID);
						}
						// Raised every cycle with the combined flag, so listeners also learn when
						// a mismatch has cleared.
						SensorCountMismatchDetected?.Invoke(this, new SensorCountMismatchEventArgs(mismatchDetected));

						await WaitWhilePausedAsync(token);
						InvalidDataTimeReceived?.Invoke(this, await _communicationService.GetByteAsync(new InvalidDataTimeReadRequest()));

						// device is non-null here, since it was assigned earlier in this cycle or
						// in a previous one.
						if (device.Value.IsScrDi())
						{
							await WaitWhilePausedAsync(token);
							ScrServiceDataReceived?.Invoke(this, await _scrServiceDataService.GetServiceDataAsync());
							var counts = await _scrServiceDataService.GetCountsAsync();
							// Null means the device has no counters, and the event is skipped.
							if (counts != null)
								ScrCountsReceived?.Invoke(this, counts);
						}
					}
					catch (Exception ex) when (!(ex is OperationCanceledException))
					{
						// Any other error ends only the current cycle; the loop waits CycleDelay
						// and tries again.
						this.Log(ex, LogLevel.Warning);
					}

					// Cancellation here throws into the outer catch, which ends the loop quietly.
					await Task.Delay(CycleDelay, token);
				}
			}
			catch (OperationCanceledException)
			{
			}
		}

		private async Task WaitWhilePausedAsync(CancellationToken token)
		{
			// Cancelling during a pause throws from Task.Delay. Otherwise,
			// ThrowIfCancellationRequested catches a Stop made since the previous check.
			while (_shouldPauseFunction())
				await Task.Delay(PauseDelay, token);
			token.ThrowIfCancellationRequested();
		}
	}
}
