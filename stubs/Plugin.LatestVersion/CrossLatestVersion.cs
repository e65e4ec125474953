// Stand-in for Xam.Plugin.LatestVersion: the app store holds no newer version than the one
// installed, so no update is offered; only a test's own call (StoreVersionNumber) puts a newer
// version in the store. Opening the store does nothing.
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

        /// <summary>The store's newest version; null: the installed one. Only tests set it.</summary>
        public static string StoreVersionNumber { get; set; }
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
        /// The store's newest version: the installed one unless a test put a newer one there.
        /// </summary>
        public Task<string> GetLatestVersionNumber() => Task.FromResult(CrossLatestVersion.StoreVersionNumber ?? InstalledVersionNumber);

        public Task OpenAppInStore() => Task.CompletedTask;
    }
}
