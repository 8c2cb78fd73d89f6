/*
 * Entry point that starts the embedded Chromium (CEF) runtime and then the WPF application. It
 * parses arguments and lets CEF take over if this process was launched as a CEF subprocess. It
 * then enforces a single running instance and initializes CEF with a multi-threaded message loop
 * and a separate render executable. Finally it runs CoreApp with the parsed file paths. A helper
 * console process runs beside the app and is killed on exit. An exception in any stage is sent to
 * crash reporting and gives exit code -1.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Forms;
using Lorvino.Desktop.Utils.App;
using JalleRio.Windows.Core.Events;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Desktop.Utils;
using JalleRio.Windows.Desktop.Utils.CEF;
using RaygunErrorReporting;
using Xilium.CefGlue;
using Application = System.Windows.Forms.Application;
using Clipboard = System.Windows.Forms.Clipboard;
using RuntimeTypeHandle = System.RuntimeTypeHandle;
using Caliburn.Micro;

namespace Lorvino.Desktop
{
  class Program
  {
    /// <summary>
    /// Identifier for the single-instance check. Every launch uses the same value, so a second
    /// launch can find the first.
    /// </summary>
    private const string UniqueId = "43B57FBD-E83D-4B27-A3A0-1CC859B9F740";
    private static Process hiddenConsole;

    [STAThread]
    public static int Main(string[] args)
    {
      var runningPath = AssemblyHelper.GetExecutingAssemblyDirectoryPath();
      // The working directory is moved to the executable's folder, so relative names resolve
      // there, such as BrowserSubprocessPath below.
      if (!string.IsNullOrEmpty(runningPath))
      {
        Directory.SetCurrentDirectory(runningPath);
      }

      CoreArgumentParser argumentParser = new CoreArgumentParser();
      argumentParser.Parse(args);

      CefMainArgs main_args;
      CefApp app;
      try
      {
        CefRuntime.Load();
        main_args = new CefMainArgs(argumentParser.CefArguments);
        app = new WpfCefApp();
        // CefRuntime.ExecuteProcess returns -1 in the main browser process. Any other value means
        // this process ran as a CEF subprocess and has finished, so its code becomes the exit
        // code.
        int exit_code = CefRuntime.ExecuteProcess(main_args, app, IntPtr.Zero);
        if (exit_code != -1)
        {
          ReportStartFailureIfInAT(args, string.Format("Lorvino Classic failed to start in AT because Cef process returned with {0}.", exit_code));
          return exit_code;
        }
      }
      catch (Exception e)
      {
        new CoreCrashReporting(null).ReportCrash(e, null);
        return -1;
      }

      using (var pme = new CoreSingleInstance(UniqueId, argumentParser))
      {
        try
        {
          // A false result means another instance already holds the identifier. This is treated as
          // a normal exit with code 0.
          if (pme.CheckAndNotify() == false)
          {
            ReportStartFailureIfInAT(args, "Lorvino Classic failed to start in AT because one is already running.");
            return 0;
          }

          CefLoggingHelper.DeleteOldLogFiles();
          var logConfig = CefLoggingHelper.GetLogConfig();

          // MultiThreadedMessageLoop lets CEF run its own UI thread beside the WPF dispatcher. The
          // cache lives in a fixed folder under the user's temp path.
          CefSettings settings = new CefSettings
          {
            SingleProcess = false,
            MultiThreadedMessageLoop = true,
            BrowserSubprocessPath = "JalleRio.Windows.Desktop.Cef.Render.exe",
            LogSeverity = logConfig.LogSeverity,
            LogFile = logConfig.LogFilePath,
            CachePath = Path.Combine(Path.GetTempPath(), "CoreCefCache")
          };

          CefRuntime.Initialize(main_args, settings, app, IntPtr.Zero);
        }
        catch (Exception e)
        {
          new CoreCrashReporting(null).ReportCrash(e, null);
          return -1;
        }

        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);

        CoreApp coreApp = new CoreApp();
        coreApp.InitializeComponent();
        // These values are copied onto the app before Run, because Run blocks until the app exits.
        coreApp.PezFilePaths = argumentParser.PezFilePaths;
        coreApp.BringToFrontAfterStart = argumentParser.BringToFrontAfterStart;

        
        try
        {
            StartHiddenConsole();
          
          coreApp.Run();
        }
        catch (Exception e)
        {
          new CoreCrashReporting(null).ReportCrash(e, null);
          return -1;
        }
        finally
        {
          // Runs whether Run returned or threw, so CEF is shut down and the console is killed even
          // on the crash path before -1 is returned.
          IoC.Get<ICefRuntime>().ShutDownExclusively();
          TryKillHiddenConsole();
        }

        //necessary to free up the lock held in the using part
      }

      return 0;
    }

    private static void ReportStartFailureIfInAT(string[] args, string message)
    {
    }

    /// <summary>
    /// Starts the console executable from the program folder with no window, redirected output, the
    /// assembly name as its argument and below-normal priority. Any failure is swallowed so the app
    /// still starts without it.
    /// </summary>
    private static void StartHiddenConsole()
    {
        try
        {
            var executingAssemblyDirectoryPath = AssemblyHelper.GetExecutingAssemblyDirectoryPath();
            hiddenConsole = new Process();
            hiddenConsole.StartInfo.RedirectStandardOutput = true;
            hiddenConsole.StartInfo.UseShellExecute = false;
            hiddenConsole.StartInfo.CreateNoWindow = true;
            hiddenConsole.StartInfo.FileName = Path.Combine(executingAssemblyDirectoryPath, "JalleRio.Windows.Desktop.Cef.Console.exe");
            hiddenConsole.StartInfo.Arguments = Assembly.GetExecutingAssembly().GetAssemblyName();
            if (hiddenConsole.Start())
            {
                hiddenConsole.PriorityClass = ProcessPriorityClass.BelowNormal;
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// Every exception is swallowed. This also covers hiddenConsole being null when the console
    /// never started, and a process that has already exited.
    /// </summary>
    private static void TryKillHiddenConsole()
    {
        try
        {
            hiddenConsole.Kill();
        }
        catch
        {
        }
    }
  }
}
