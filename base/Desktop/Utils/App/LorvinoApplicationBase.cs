using System;
using System.Configuration;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace JalleRio.Windows.Desktop.Utils.App
{
    /// <summary>
    /// The program's WPF application: starts its bootstrapper (the AppBootstrapper subclass of the application's
    /// assembly, or AppBootstrapper itself) and keeps its settings.
    /// </summary>
    public abstract class LorvinoApplicationBase : Application
    {
        public abstract string Title { get; }

        public abstract ImageSource AppIcon { get; }

        /// <summary>
        /// Whether the main window is brought over other windows once shown.
        /// </summary>
        public bool BringToFrontAfterStart { get; set; }

        protected abstract ApplicationSettingsBase Settings { get; }

        protected virtual AppBootstrapper CreateBootstrapper()
        {
            Type bootstrapperType = this.GetType().Assembly.GetTypes()
                                        .FirstOrDefault(type => type.IsSubclassOf(typeof(AppBootstrapper)) && !type.IsAbstract)
                                    ?? typeof(AppBootstrapper);

            return (AppBootstrapper)Activator.CreateInstance(bootstrapperType);
        }

        /// <summary>
        /// The bootstrapper hooks the Startup event that base.OnStartup raises.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            this.CreateBootstrapper().Initialize();

            base.OnStartup(e);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            this.Settings.Save();

            base.OnExit(e);
        }
    }
}
