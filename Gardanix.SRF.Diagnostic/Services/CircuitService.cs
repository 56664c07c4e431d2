using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Gardanix.SRF.Diagnostic.Core;
using Gardanix.SRF.Diagnostic.Models;
using Gardanix.SRF.Diagnostic.Results;

namespace Gardanix.SRF.Diagnostic.Services
{
	/// <summary>
	/// Loads the configured circuits with their sensors.
	/// </summary>
	public class CircuitService
	{
		private readonly ICommunicationService _communicationService;

		public CircuitService(ICommunicationService communicationService)
		{
			_communicationService = communicationService ?? throw new ArgumentNullException(nameof(communicationService));
		}

		/// <summary>
		/// Loads every configured circuit. A circuit that fails to load, or whose detected sensors
		/// differ from its configured length, is still returned; the failures come as one
		/// <see cref="AggregateException"/>, sensor count mismatches first.
		/// </summary>
		public async Task<GetCircuitResult> GetCircuitsAsync(IProgress<double> progress)
		{
			var circuits = new List<Circuit>();
			var mismatches = new List<Exception>();
			var failures = new List<Exception>();
			try
			{
				byte[] circuitLengths = (await new ConfigurationService(_communicationService).GetConfigurationAsync()).CircuitLengths.ToArray();
				for (int i = 0; i < circuitLengths.Length; i++)
				{
					var circuit = new Circuit((byte)i, _communicationService);
					circuits.Add(circuit);
					try
					{
						await circuit.RefreshAsync(null);
						await circuit.RefreshSensorsAsync(null);
						if (circuit.Sensors.Count != circuitLengths[i])
							mismatches.Add(new SensorCountMismatchException(i, circuit.Sensors.Count, circuitLengths[i]));
					}
					catch (Exception ex)
					{
						failures.Add(ex);
					}
					progress?.Report((i + 1.0) / circuitLengths.Length);
				}
			}
			catch (Exception ex)
			{
				failures.Add(ex);
			}

			var exceptions = mismatches.Concat(failures).ToArray();
			return new GetCircuitResult(circuits, exceptions.Any() ? new AggregateException(exceptions) : null);
		}
	}
}
