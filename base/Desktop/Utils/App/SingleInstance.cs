using System;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Caliburn.Micro;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Events;

namespace JalleRio.Windows.Desktop.Utils.App
{
    /// <summary>
    /// Keeps the program to one running copy per user: a named mutex marks the first copy, which listens on a
    /// named pipe for the strings later copies send it and publishes each as a StringDataReceivedEvent.
    /// </summary>
    public class SingleInstance : IDisposable
    {
        private const int ConnectTimeoutMilliseconds = 10000;
        private const int RetryMilliseconds = 200;

        private readonly string mutexName;
        private readonly string pipeName;
        private readonly CancellationTokenSource listening = new CancellationTokenSource();

        private Mutex mutex;
        private bool ownsMutex;

        public SingleInstance(string uniqueId, string appName)
        {
            // Named for the program, its id and the user, so each user runs a copy of their own.
            this.mutexName = appName + "." + uniqueId + "." + Environment.UserName;
            this.pipeName = this.mutexName + ".pipe";
        }

        /// <summary>
        /// True when this is the first running copy (it then starts listening for later copies).
        /// </summary>
        public virtual bool CheckAndNotify()
        {
            if (this.mutex == null)
            {
                this.mutex = new Mutex(true, this.mutexName, out this.ownsMutex);
                if (this.ownsMutex)
                {
                    Task.Run(() => this.ListenAsync(this.listening.Token));
                }
            }

            return this.ownsMutex;
        }

        /// <summary>
        /// Hands the data to the first running copy; false when it could not be reached.
        /// </summary>
        public bool SendStringDataToRunningInstance(string stringData)
        {
            try
            {
                using (var client = new NamedPipeClientStream(".", this.pipeName, PipeDirection.Out))
                {
                    client.Connect(ConnectTimeoutMilliseconds);
                    var bytes = Encoding.UTF8.GetBytes(stringData ?? string.Empty);
                    client.Write(bytes, 0, bytes.Length);
                    client.Flush();
                }

                return true;
            }
            catch (Exception exception) when (exception is IOException || exception is TimeoutException || exception is UnauthorizedAccessException)
            {
                return false;
            }
        }

        /// <summary>
        /// Publishes the data on the application's event aggregator, waiting for the application to have
        /// started when a later copy is faster than this one's start.
        /// </summary>
        protected virtual async Task OnStringDataReceivedAsync(string stringData, CancellationToken cancellationToken)
        {
            while (true)
            {
                IEventAggregator eventAggregator;
                try
                {
                    eventAggregator = IoC.Get<IEventAggregator>();
                }
                catch (InvalidOperationException)
                {
                    await Task.Delay(RetryMilliseconds, cancellationToken);
                    continue;
                }

                await eventAggregator.PublishOnUIThreadAsync(new StringDataReceivedEvent(stringData), cancellationToken);
                return;
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposing || this.mutex == null)
            {
                return;
            }

            this.listening.Cancel();
            if (this.ownsMutex)
            {
                this.mutex.ReleaseMutex();
            }

            this.mutex.Dispose();
            this.mutex = null;
        }

        private async Task ListenAsync(CancellationToken cancellationToken)
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                try
                {
                    string stringData;
                    using (var server = new NamedPipeServerStream(this.pipeName, PipeDirection.In, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous))
                    {
                        await server.WaitForConnectionAsync(cancellationToken);
                        using (var reader = new StreamReader(server, Encoding.UTF8))
                        {
                            stringData = await reader.ReadToEndAsync(cancellationToken);
                        }
                    }

                    // Not waited for, so the next copy is listened to while this one's data is handled.
                    this.OnStringDataReceivedAsync(stringData, cancellationToken).Forget();
                }
                catch (OperationCanceledException)
                {
                    return;
                }
                catch (IOException)
                {
                    // A copy broke off while sending, or the pipe is held elsewhere for now: listen again shortly.
                    await Task.Delay(RetryMilliseconds, cancellationToken);
                }
            }
        }
    }
}
