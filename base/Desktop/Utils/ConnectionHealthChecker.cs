using System;
using System.ComponentModel.Composition;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Common.Services.Interfaces;

namespace JalleRio.Windows.Desktop.Utils
{
    /// <summary>
    /// Online while the online service answers. Once started it asks the service at once and then every
    /// half minute; until the first answer it counts as online.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class ConnectionHealthChecker : IConnectionHealthChecker, IConnectionHealthCheckerManager, IDisposable
    {
        private static readonly TimeSpan CheckInterval = TimeSpan.FromSeconds(30);

        private readonly IHealthCheckService healthCheckService;
        private readonly ISchedulerHelper schedulerHelper;
        private readonly BehaviorSubject<bool> status;
        private IDisposable checks;

        public ConnectionHealthChecker(IHealthCheckService healthCheckService, ISchedulerHelper schedulerHelper)
        {
            this.healthCheckService = healthCheckService;
            this.schedulerHelper = schedulerHelper;
            this.status = new BehaviorSubject<bool>(true);
        }

        public bool IsOnline
        {
            get { return this.status.Value; }
        }

        /// <summary>
        /// The online state each time it changes.
        /// </summary>
        public IObservable<bool> StatusChanged
        {
            get { return this.status.DistinctUntilChanged().Skip(1); }
        }

        public void Start()
        {
            if (this.checks != null)
            {
                return;
            }

            this.checks = Observable.Timer(TimeSpan.Zero, CheckInterval, this.schedulerHelper.TimerScheduler)
                                    .Select(_ => Observable.FromAsync(CheckAsync))
                                    .Concat()
                                    .Subscribe();
        }

        /// <summary>
        /// Asks the service once; a call that fails counts as no answer.
        /// </summary>
        public async Task CheckAsync()
        {
            bool isOnline;
            try
            {
                isOnline = await this.healthCheckService.PingAsync();
            }
            catch (Exception)
            {
                isOnline = false;
            }

            this.status.OnNext(isOnline);
        }

        public void Dispose()
        {
            this.checks?.Dispose();
            this.status.Dispose();
        }
    }
}
