// Stand-in for the SRF device: a device is not rebuilt; this answers the protocol from a kept
// state so the program and tests can run. This console serves the default state on a serial port.
using System;
using System.IO;
using System.IO.Ports;
using System.Threading;
using System.Threading.Tasks;

namespace Gardanix.SRF.Diagnostic.Stubs
{
	/// <summary>
	/// <c>SrfDevice.exe COM7</c>: serves <see cref="SrfDevice.CreateDefault"/> on that port
	/// (115200 8N1) until Enter is pressed, e.g. against one end of a virtual null-modem pair.
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			if (args.Length != 1)
			{
				Console.WriteLine("Usage: SrfDevice.exe <serial port>, e.g. SrfDevice.exe COM7");
				return 1;
			}

			var device = SrfDevice.CreateDefault();
			device.Log = Console.Out;
			using (var port = new SerialPort(args[0], 115200, Parity.None, 8, StopBits.One))
			using (var cancellation = new CancellationTokenSource())
			{
				try
				{
					port.Open();
				}
				catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException)
				{
					Console.WriteLine($"Cannot open {args[0]}: {ex.Message}");
					return 2;
				}

				var serving = device.ServeAsync(port.BaseStream, cancellation.Token);
				serving.ContinueWith(task => Console.WriteLine($"Serving stopped: {task.Exception.GetBaseException().Message}"), TaskContinuationOptions.OnlyOnFaulted);
				Console.WriteLine($"Serving the SRF device stand-in on {port.PortName}; press Enter to stop.");
				Console.ReadLine();

				cancellation.Cancel();
				port.Close();
				try
				{
					serving.Wait(TimeSpan.FromSeconds(1));
				}
				catch (AggregateException)
				{
				}
			}
			return 0;
		}
	}
}
