// Test-side platform: recording fakes of the four interfaces the app registers, put in
// ServiceLocator before any test runs, with the settings file pointed at a temp file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using GarteVel.Interfaces;
using GarteVel.LocalizeStrings;
using Xunit;

// Settings and ServiceLocator are process-wide, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GarteVel.Tests
{
    /// <summary>
    /// An alert as shown: its text, title and buttons; Tap presses a button (true = positive).
    /// </summary>
    public record ShownAlert(string Message, string Title, string[] Buttons, Action<bool> Tap);

    public static class TestPlatform
    {
        /// <summary>Alerts shown, in order.</summary>
        public static List<ShownAlert> Alerts { get; } = new List<ShownAlert>();
        public static int LoadingShown, LoadingDismissed, SessionExpired;
        /// <summary>The network switch the connectivity fake reports.</summary>
        public static bool NetworkOn = true;

        [ModuleInitializer]
        internal static void Install()
        {
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GARTEVEL_SETTINGS_FILE")))
            {
                string file = Path.Combine(Path.GetTempPath(), $"gartevel-tests-{Environment.ProcessId}.json");
                Environment.SetEnvironmentVariable("GARTEVEL_SETTINGS_FILE", file);
                AppDomain.CurrentDomain.ProcessExit += (_, _) => File.Delete(file);
            }
            ServiceLocator.Instance.Register<ILoadingIndicator, FakeLoadingIndicator>();
            ServiceLocator.Instance.Register<INotifierHelper, FakeNotifier>();
            ServiceLocator.Instance.Register<IServiceSessionExpire, FakeSessionExpire>();
            ServiceLocator.Instance.Register<IConnectivityHelper, FakeConnectivity>();
        }

        /// <summary>Forgets what was recorded and turns the network back on.</summary>
        public static void Reset()
        {
            Alerts.Clear();
            LoadingShown = LoadingDismissed = SessionExpired = 0;
            NetworkOn = true;
        }

        class FakeLoadingIndicator : ILoadingIndicator
        {
            public void Show(string message = "Loading...") => LoadingShown++;
            public void Dismiss() => LoadingDismissed++;
        }

        class FakeNotifier : INotifierHelper
        {
            public void ShowAlert(string message, string cancelText = "", string title = "", Action ButtonClick = null) =>
                Alerts.Add(new ShownAlert(message, title, new[] { cancelText }, _ => ButtonClick?.Invoke()));

            public void ShowAlertWithTwoButton(string message, string positiveButtonText, string negativeButtonText, Action<bool> ButtonClick = null, string title = "") =>
                Alerts.Add(new ShownAlert(message, title, new[] { positiveButtonText, negativeButtonText }, yes => ButtonClick?.Invoke(yes)));
        }

        class FakeSessionExpire : IServiceSessionExpire
        {
            public void SessionExpire() => SessionExpired++;
        }

        class FakeConnectivity : IConnectivityHelper
        {
            public bool IsNetworkAvailable(bool showMsg = false)
            {
                if (!NetworkOn && showMsg)
                    Alerts.Add(new ShownAlert(LocalizationResources.NointernetConnection, "", new[] { "" }, _ => { }));
                return NetworkOn;
            }
        }
    }
}
