/*
 * Sends read and write requests to the device over a Stream and pairs each with its reply, which
 * arrives through an observable subject of response packets. Each public SendRequestAsync holds a
 * static semaphore shared by all instances while it calls the matching private
 * SendRequestAsyncInternal, so only one request is in flight at a time. The private method
 * subscribes to the subject filtered by a transaction number, writes the packet and fails with a
 * TimeoutException if nothing matching arrives within Timeout. The public methods make up to ten
 * attempts and collect the failures into an AggregateException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using Gardanix.SRF.Diagnostic.Enumerations;
using Gardanix.SRF.Diagnostic.Requests;
using Gardanix.SRF.Diagnostic.Structures;
using Gardanix.Utilities;
using Unclassified.TxLib;

namespace Gardanix.SRF.Diagnostic.WPF.Services
{
    public class RequestSender
    {
        /// <summary>
        ///     Neuer Konstruktor.
        /// </summary>
        /// <param name="stream">Kommunikations-<see cref="Stream"/> zur Kommunikation mit der SRF.</param>
        /// <param name="subject">Subject, um eingehende Pakete zu empfangen.</param>
        /// <exception cref="ArgumentNullException">
        /// Wenn <paramref name="stream"/> <c>null</c> ist.
        /// <br/>– oder –<br/>
        /// Wenn <paramref name="subject"/> <c>null</c> ist.
        /// </exception>
        public RequestSender(Stream stream, ISubject<IResponsePacket> subject)
        {
            Stream = stream ?? throw new ArgumentNullException(nameof(stream));
            Subject = subject ?? throw new ArgumentNullException(nameof(subject));
        }

        #region Properties

        /// <summary>
        /// Time each attempt waits for a matching reply; with the default 2 s and ten attempts, a
        /// request the device never answers gives up after about 20 s.
        /// </summary>
        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(2);

        #endregion

        /// <summary>
        ///     Sendet ein Leseanfrage – es wird jedoch die vom Gerät zurückgegebene Antwort zurückgegeben.
        /// </summary>
        /// <param name="request">Die zu sendende Anfrage.</param>
        public async Task<IResponsePacket> SendRequestAsync(IReadRequest request)
        {
            if (request == null)
                throw new ArgumentNullException(nameof(request));

            // attempt is incremented in the loop condition, so the body runs with attempt 1 to 10,
            // and every pass, a Busy one included, uses up an attempt.
            var attempt = 0;
            var exceptionList = new List<Exception>();

            while (attempt++ < MAX_SEND_ATTEMPTS)
            {
                // The semaphore is held across the whole exchange and released in finally, on
                // continue too, so requests from any instance never overlap.
                await _semaphore.WaitAsync().ConfigureAwait(false);
                try
                {
                    this.Log(LogLevel.Info, $"Versuch #{attempt}/{MAX_SEND_ATTEMPTS}");
                    // Asynchrones Senden
                    var response = await SendRequestAsyncInternal(request).ConfigureAwait(false);
                    // A reply that is neither an AckPacket nor a ResponsePacket matches no case,
                    // and the loop moves to the next attempt without recording a failure.
                    switch (response)
                    {
                        // For a read an acknowledgment is never a result: Success and Unknown
                        // count as unexpected, the error states throw, and only Busy retries
                        // without recording a failure.
                        case AckPacket ack:
                            switch (ack.State)
                            {
                                case RequestSuccess.Unknown:
                                case RequestSuccess.Success:
                                    throw new Exception(Tx.T("SRF.Diagnostic.WPF:Services.RequestSender.ExceptionMessages.UnexpectedResponse"));
                                case RequestSuccess.ErrorReply:
                                    throw new Exception(Tx.T("SRF.Diagnostic.WPF:Services.RequestSender.ExceptionMessages.ErrorReply"));
                                case RequestSuccess.CrcError:
                                    throw new Exception(Tx.T("SRF.Diagnostic.WPF:Services.RequestSender.ExceptionMessages.CrcError"));
                                case RequestSuccess.UnknownCommand:
                                    throw new UnknownCommandException(Tx.T("SRF.Diagnostic.WPF:Services.RequestSender.ExceptionMessages.UnknownCommand"));
                                case RequestSuccess.Busy:
                                    this.Log(LogLevel.Debug, "BUSY!");
                                    // continue leaves the switch and the try, so finally releases
                                    // the semaphore before the next attempt.
                                    continue;
                                default:
                                    throw new Exception(Tx.T("SRF.Diagnostic.WPF:Services.RequestSender.ExceptionMessages.UnexpectedResponse"));
                            }
                        case ResponsePacket responsePacket:
                            this.Log(LogLevel.Debug, $@"Gebe {nameof(ResponsePacket)} zurück. (Versuch {attempt}/{MAX_SEND_ATTEMPTS})");
                            return responsePacket;
                    }
                }
                catch (UnknownCommandException ex)
                {
                    // An unknown command ends the call at once when it is the first failure; once
                    // earlier attempts have failed, it is only recorded and the retries go on.
                    this.Log(ex, LogLevel.Error);
                    if (exceptionList.Any())
                    {
                        exceptionList.Add(ex);
                        continue;
                    }
                    throw;
                }
                catch (Exception ex)
                {
                    // Timeouts, invalid packets, stream errors and error acknowledgments are
                    // recorded here and the next attempt follows.
                    this.Log(ex, LogLevel.Error);
                    exceptionList.Add(ex);
                    continue;
                }
                finally
                {
                    _semaphore.Release();
                }
            }

            // Reached only when ten attempts produced no ResponsePacket; a bare TimeoutException
            // means no attempt recorded a failure, as when every reply was Busy.
            if (exceptionList.Count > 0)
                throw new AggregateException(exceptionList);
            throw new TimeoutException();
        }

        /// <summary>
        ///     Sendet die angegebene <paramref name="request"/> asynchron und gibt die Antwort des Geräts zurück.
        /// </summary>
        /// <param name="request">Die zu sendende Anfrage.</param>
        private Task<IResponsePacket> SendRequestAsyncInternal(IReadRequest request)
        {
            if (request == null)
                throw new ArgumentNullException(nameof(request));

            // Zunächst nur ein normales CompletionSource anlegen, die Asynchronität wird dann in der lamda-funktion via Task.Run realisiert
            var completionSource = new TaskCompletionSource<IResponsePacket>();

            // The send runs on the thread pool and the caller gets the completion source's task,
            // which completes on the first matching reply, on a send or subject error, or after
            // Timeout.
            Task.Run(async () =>
            {
                // Transaction numbers come from a static byte shared by all instances, so they
                // count up to 255 and then start again at 0.
                var transactionID = _transactionID++;
                IDisposable subscription = null;

                try
                {
                    // The subscription is made before the packet is written so that a quick reply
                    // is not missed, and it lets through only packets whose RequestNumber equals
                    // this transaction's number.
                    subscription = Subject
                                   .Where(response =>
                                   {
                                       this.Log(LogLevel.Debug, $"Erwarte Antwort mit ID {transactionID}, empfange Antwort mit ID {response.RequestNumber}");
                                       return response.RequestNumber == transactionID;
                                   })
                                   .Subscribe(response =>
                                   {
                                       if (response.IsValid())
                                       {
                                           // A reply arriving after a send error is dropped. The
                                           // timeout check may complete the task at the same moment,
                                           // so only a still pending task is completed.
                                           if (!completionSource.Task.IsFaulted && !completionSource.Task.IsCanceled)
                                           {
                                               completionSource.TrySetResult(response);
                                               subscription.Dispose();
                                           }
                                       }
                                       else
                                       {
                                           // A matching but invalid packet fails the attempt with
                                           // an InvalidPacketException carrying that packet; an
                                           // error from the subject also faults the task, and its
                                           // completion cancels it.
                                           completionSource.TrySetException(new InvalidPacketException(response));
                                           subscription.Dispose();
                                       }
                                   }, ex => completionSource.TrySetException(ex), () => completionSource.TrySetCanceled());

                    var packet = request.GetPacket();
                    // Replies are matched by this number, so it has to be set before GetBytes
                    // serializes the packet.
                    packet.RequestNumber = transactionID;
                    var packetBytes = packet.GetBytes();
                    this.Log(LogLevel.Debug, $"{_instanceNumber} => Sende Daten für Paket #{transactionID}: {string.Join(", ", packetBytes.Select(b => $"0x{b:X2}"))}");
                    await Stream.WriteAsync(packetBytes, 0, packetBytes.Length).ConfigureAwait(false);
                    this.Log(LogLevel.Debug, $"{_instanceNumber} => Paket #{transactionID} ({request.GetType().Name} => {request}) gesendet.");
                }
                catch (Exception ex)
                {
                    // A failed subscribe or write faults the task right away; the delay below
                    // still runs, but its check then finds the task already complete.
                    completionSource.TrySetException(ex);
                    subscription?.Dispose();
                }

                // Wartezeit einlegen
                await Task.Delay(Timeout).ConfigureAwait(false);

                // Prüfe, ob Task nicht bereits fertig ist
                if (!completionSource.Task.IsCompleted)
                {
                    // On timeout the subscription is dropped, so a late reply with this number is
                    // ignored; the next attempt uses a new number.
                    subscription?.Dispose();
                    completionSource.TrySetException(new TimeoutException());
                }
            });

            return completionSource.Task;
        }

        /// <summary>
        ///     Sendet eine Schreibanfrage und wartet auf deren Bestätigung.
        /// </summary>
        /// <param name="request">Die zu sendende Anfrage.</param>
        public async Task SendRequestAsync(IWriteRequest request)
        {
            if (request == null)
                throw new ArgumentNullException(nameof(request));

            var attempt = 0;
            var success = RequestSuccess.Unknown;
            var exceptionList = new List<Exception>();

            // Any acknowledgment other than Success, such as Busy or ErrorReply, simply uses up an
            // attempt.
            while (success != RequestSuccess.Success && attempt++ < MAX_SEND_ATTEMPTS)
            {
                // Here an acknowledgment never throws: the private method returns its State, and
                // the loop condition decides whether another attempt is needed.
                await _semaphore.WaitAsync().ConfigureAwait(false);
                try
                {
                    this.Log(LogLevel.Info, $"Versuch #{attempt}/{MAX_SEND_ATTEMPTS}");
                    // Asynchrones Senden
                    success = await SendRequestAsyncInternal(request).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    // Timeouts, invalid acknowledgments and stream errors are recorded, and the
                    // loop tries again.
                    this.Log(ex, LogLevel.Error);
                    exceptionList.Add(ex);
                    continue;
                }
                finally
                {
                    _semaphore.Release();
                }
            }

            // Failures are thrown only when no attempt succeeded. Without a recorded failure, for
            // example after ten Busy replies, a TimeoutException is thrown, as for a read.
            if (success != RequestSuccess.Success)
            {
                if (exceptionList.Count > 0)
                    throw new AggregateException(exceptionList);
                throw new TimeoutException();
            }
            // attempt is now the number of the attempt that succeeded, e.g. 3 after two Busy
            // replies.
            this.Log(LogLevel.Debug, $@"Fertig! (Success = {success}; Versuch {attempt}/{MAX_SEND_ATTEMPTS})");
        }

        /// <summary>
        /// Same exchange as the read variant, except that the result is the acknowledgment's State,
        /// whatever it is; Busy or ErrorReply completes the task normally and the caller judges it.
        /// </summary>
        private Task<RequestSuccess> SendRequestAsyncInternal(IWriteRequest request)
        {
            if (request == null)
                throw new ArgumentNullException(nameof(request));

            // Zunächst nur ein normales CompletionSource anlegen, die Asynchronität wird dann in der lamda-funktion via Task.Run realisiert
            var completionSource = new TaskCompletionSource<RequestSuccess>();

            Task.Run(async () =>
            {
                var transactionID = _transactionID++;
                IDisposable subscription = null;

                try
                {
                    // Packets other than acknowledgments are dropped here, so only an AckPacket
                    // with this transaction's number can complete a write.
                    subscription = Subject.OfType<AckPacket>()
                                          .Where(ack => ack.RequestNumber == transactionID)
                                          .Subscribe(response =>
                                          {
                                              if (response.IsValid())
                                              {
                                                  this.Log(LogLevel.Debug, $@"Transaktion #{response.RequestNumber} wurde bestätigt.");
                                                  // If the task already faulted, the late
                                                  // acknowledgment is ignored, but the subscription is
                                                  // still disposed.
                                                  if (!completionSource.Task.IsFaulted && !completionSource.Task.IsCanceled)
                                                      completionSource.TrySetResult(response.State);
                                                  subscription.Dispose();
                                              }
                                              else
                                              {
                                                  completionSource.TrySetException(new InvalidPacketException(response));
                                                  subscription.Dispose();
                                              }
                                          }, ex => completionSource.TrySetException(ex), () => completionSource.TrySetCanceled());

                    var packet = request.GetPacket();
                    packet.RequestNumber = transactionID;
                    var packetBytes = packet.GetBytes();
                    this.Log(LogLevel.Debug, $"{_instanceNumber} => Sende Daten für Paket #{transactionID}: {string.Join(", ", packetBytes.Select(b => $"0x{b:X2}"))}");
                    await Stream.WriteAsync(packetBytes, 0, packetBytes.Length).ConfigureAwait(false);
                    this.Log(LogLevel.Debug, $"{_instanceNumber} => Paket #{transactionID} ({request.GetType().Name} => {request}) gesendet.");
                }
                catch (Exception ex)
                {
                    completionSource.TrySetException(ex);
                    subscription?.Dispose();
                }

                // Wartezeit einlegen
                await Task.Delay(Timeout).ConfigureAwait(false);

                // Prüfe, ob Task nicht bereits fertig ist
                if (!completionSource.Task.IsCompleted)
                {
                    subscription?.Dispose();
                    completionSource.TrySetException(new TimeoutException());
                }
            });

            return completionSource.Task;
        }

        #region Properties

        /// <summary>
        /// Requests are only written to this stream; replies are taken from Subject.
        /// </summary>
        protected Stream Stream { get; }

        /// <summary>
        /// Source of incoming packets; each attempt subscribes to it and disposes its subscription
        /// once a result, error or timeout has settled the attempt.
        /// </summary>
        protected ISubject<IResponsePacket> Subject { get; }

        #endregion

        #region Implementation

        private static int _nextInstanceNumber = 1;
        /// <summary>
        /// Each instance takes the next number from the static counter; the number appears in the
        /// send log lines to tell senders apart.
        /// </summary>
        private readonly int _instanceNumber = _nextInstanceNumber++;
        internal const int DELAY_TIME = 50;
        private const int MAX_SEND_ATTEMPTS = 10;
        private static byte _transactionID;
        /// <summary>
        /// A single slot shared by all instances, taken by both public send methods.
        /// </summary>
        private static readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1);

        #endregion
    }
}
