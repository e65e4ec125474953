// Test fixture: starts the program the way Android does, on the Android stand-in (stubs/Android):
// AppStart.OnCreate, then the MainLauncher activity. While it is in use, the ViewModels run with the
// app's own LoadingIndicator, NotifierHelper, ServiceSessionExpire and connectivity helper; a test
// reads alerts from the device's recorded dialogs (Device.Alerts, Device.Screen()).
using System;
using System.Collections.Generic;
using System.Linq;
using AndroidStandIn;
using GarteVel.Interfaces;
using Xunit;

namespace GarteVel.Tests
{
    public sealed class AppFixture : IDisposable
    {
        static readonly Type[] platform = { typeof(ILoadingIndicator), typeof(INotifierHelper), typeof(IServiceSessionExpire), typeof(IConnectivityHelper) };
        static Dictionary<Type, Type> appRegistrations;
        readonly Dictionary<Type, Type> previous;

        public AppFixture()
        {
            previous = Registrations();
            if (!Device.Started)
            {
                Device.Start(typeof(GarteVel.Droid.AppStart).Assembly);
                Device.Settle();
                appRegistrations = Registrations();
            }
            else Register(appRegistrations);
        }

        /// <summary>Starts activity T as a new task (what the launcher or a notification does), then waits for the app to settle.</summary>
        public void Launch<T>() where T : Android.App.Activity
        {
            Device.Do(() => Device.Application.StartActivity(new Android.Content.Intent(Device.Application, typeof(T))
                .AddFlags(Android.Content.ActivityFlags.NewTask | Android.Content.ActivityFlags.ClearTask)));
            lock (Device.Alerts) Device.Alerts.Clear();
        }

        /// <summary>Puts back the platform registrations the tests had before this fixture.</summary>
        public void Dispose() => Register(previous);

        static Dictionary<Type, Type> Registrations()
        {
            var get = typeof(ServiceLocator).GetMethod(nameof(ServiceLocator.Get));
            return platform.ToDictionary(t => t, t => get.MakeGenericMethod(t).Invoke(ServiceLocator.Instance, null)?.GetType());
        }

        static void Register(Dictionary<Type, Type> registrations)
        {
            var register = typeof(ServiceLocator).GetMethod(nameof(ServiceLocator.Register));
            foreach (var r in registrations.Where(r => r.Value != null))
                register.MakeGenericMethod(r.Key, r.Value).Invoke(ServiceLocator.Instance, null);
        }
    }
}
