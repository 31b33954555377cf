/*
 * Windows service that hosts an ApplicationUpdater and drives it from service-control events.
 * OnStart sets up logging and impersonation, then creates and runs the updater on its own thread.
 * The updater is kept in a field that the stop, shutdown and session callbacks read from other
 * threads. OnStop and OnShutdown dispose the updater and then shut the logger down. User logons
 * and logoffs ask the updater for an immediate check, and any exception that escapes anywhere in
 * the process is logged through an AppDomain handler.
 */
using System;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Security;
using System.ServiceProcess;
using System.Threading;
using Milaren.Desktop.DeviceId;
using Milaren.Updater.Common;
using Shared;

namespace Milaren.Desktop.UpdateService
{
    using System.ServiceProcess;

    public class AutoUpdateService : ServiceBase
    {
        /// <summary>
        /// Written by the start thread and read by callbacks on other threads; volatile makes the
        /// assignment visible to them. It stays null until the start thread has finished logger and
        /// privilege setup, which is why every use goes through ?..
        /// </summary>
        volatile ApplicationUpdater updater;

        #region Constructors

        public AutoUpdateService()
        {
            // Turn on SessionChange for handling of user session events: logoff, logon, etc.
            this.CanHandleSessionChangeEvent = true;
            this.InitializeComponent();

            // Registered in the constructor, before OnStart, so failures on the start thread or
            // anywhere else in the process reach the log; the handler only logs.
            AppDomain.CurrentDomain.UnhandledException += this.UnhandledExceptionHandler;
        }
        #endregion

        #region Service Events

        protected override void OnStart(string[] args)
        {
            // The work runs on a separate thread so OnStart returns to the service control manager
            // right away instead of blocking inside ApplicationUpdater.Run.
            new Thread(
                () =>
                {
                    // Logging is initialized first because the banner, the privilege step and the
                    // updater all run after it.
                    Logger.Init(Configuration.LogsDirectory, "MilarenAU");
                    Logger.InfoBanner($"{nameof(Milaren)}.{nameof(Desktop)}.{nameof(UpdateService)}.{nameof(OnStart)} - {VersionInfo.Version}");

                    // Called before the updater is created so this setup is already done when Run
                    // starts.
                    Privileges.EnableImpersonation();

                    // Run as SYSTEM by default
                    this.updater = new ApplicationUpdater();
                    this.updater.Run();
                }).Start();
        }

        protected override void OnStop()
        {
            Logger.InfoBanner($"{nameof(Milaren)}.{nameof(Desktop)}.{nameof(UpdateService)}.{nameof(OnStop)} - {VersionInfo.Version}");
            // Disposes the updater only if the start thread has created it; the logger is shut
            // down last so the banner and anything written during disposal still reach the log.
            this.updater?.Dispose();
            Logger.Shutdown();
        }

        protected override void OnShutdown()
        {
            Logger.InfoBanner($"{nameof(Milaren)}.{nameof(Desktop)}.{nameof(UpdateService)}.{nameof(OnShutdown)} - {VersionInfo.Version}");

            this.updater?.Dispose();
            Logger.Shutdown();
        }

        protected override void OnSessionChange(SessionChangeDescription changeDescription)
        {
            switch (changeDescription.Reason)
            {
                case SessionChangeReason.SessionLogon:
                    // Session 0 is the services session, so only interactive user sessions trigger
                    // a check; logon and logoff are handled the same way.
                    if (changeDescription.SessionId != 0)
                    {
                        Logger.Info($"Session Event - {changeDescription.Reason} for {changeDescription.SessionId}");
                        this.updater?.CheckForUpdates();

                    }
                    break;

                case SessionChangeReason.SessionLogoff:
                    if (changeDescription.SessionId != 0)
                    {
                        Logger.Info($"Session Event - {changeDescription.Reason} for {changeDescription.SessionId}");
                        this.updater?.CheckForUpdates();
                    }
                    break;
            }
        }
        #endregion

        private void RunDeviceIdChecker() => new DeviceIdChecker(new DeviceIdCheckerLoggerImpl(), true).CheckDeviceId();

        [SecurityCritical]
        [HandleProcessCorruptedStateExceptions]
        void UnhandledExceptionHandler(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject is typed as object and need not derive from Exception, so such a
            // value is logged through its string form instead.
            if (!(e.ExceptionObject is Exception ex))
            {
                Logger.Error($"Unknown error - object: {e.ExceptionObject}");
                return;
            }

            Logger.LogException(Logger.LogLevel.Error, ex, $"Unknown error - terminating: {e.IsTerminating}");
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.ServiceName = "MilarenDesktopUpdateSvc";
        }

        #endregion
    }
}
