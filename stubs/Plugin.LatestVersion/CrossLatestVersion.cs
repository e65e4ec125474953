// Stand-in for Xam.Plugin.LatestVersion: the app store holds no newer version than the one
// installed, so no update is ever offered; opening the store does nothing.
using System;
using System.Reflection;
using System.Threading.Tasks;
using Plugin.LatestVersion.Abstractions;

namespace Plugin.LatestVersion.Abstractions
{
    public interface ILatestVersion
    {
        string InstalledVersionNumber { get; }
        Task<bool> IsUsingLatestVersion();
        Task<string> GetLatestVersionNumber();
        Task OpenAppInStore();
    }
}

namespace Plugin.LatestVersion
{
    public static class CrossLatestVersion
    {
        static readonly Lazy<ILatestVersion> current = new Lazy<ILatestVersion>(() => new StoreStandIn());

        public static ILatestVersion Current => current.Value;
    }

    class StoreStandIn : ILatestVersion
    {
        /// <summary>
        /// The version of the program that was started.
        /// </summary>
        public string InstalledVersionNumber =>
            (Assembly.GetEntryAssembly()?.GetName().Version ?? new Version(1, 0, 0)).ToString(3);

        public Task<bool> IsUsingLatestVersion() =>
            Task.FromResult(new Version(InstalledVersionNumber) >= new Version(GetLatestVersionNumber().Result));

        /// <summary>
        /// The store's newest version is the installed one.
        /// </summary>
        public Task<string> GetLatestVersionNumber() => Task.FromResult(InstalledVersionNumber);

        public Task OpenAppInStore() => Task.CompletedTask;
    }
}
