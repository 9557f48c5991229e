// Stand-in for MAUI Essentials application model (Microsoft.Maui.ApplicationModel): Permissions
// (always Granted), Launcher (supported; writes what it opens to standard output) and the
// exception types the app catches.
namespace Microsoft.Maui.ApplicationModel
{
    public enum PermissionStatus
    {
        Unknown = 0,
        Denied = 1,
        Disabled = 2,
        Granted = 3,
        Restricted = 4,
    }

    public static class Permissions
    {
        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new() =>
            new TPermission().CheckStatusAsync();

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new() =>
            new TPermission().RequestAsync();

        /// <summary>A permission the app can check and request; on this device every one is granted.</summary>
        public abstract class BasePermission
        {
            public virtual Task<PermissionStatus> CheckStatusAsync() => Task.FromResult(PermissionStatus.Granted);

            public virtual Task<PermissionStatus> RequestAsync() => Task.FromResult(PermissionStatus.Granted);
        }

        public class LocationWhenInUse : BasePermission
        {
        }
    }

    public static class Launcher
    {
        /// <summary>Opens the URI with the app that handles it (here: reported on standard output).</summary>
        public static Task<bool> OpenAsync(Uri uri)
        {
            ArgumentNullException.ThrowIfNull(uri);
            PhoneSettings.Report($"Launcher.OpenAsync {uri.OriginalString}");
            return Task.FromResult(true);
        }
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
        public FeatureNotSupportedException() { }
        public FeatureNotSupportedException(string? message) : base(message) { }
        public FeatureNotSupportedException(string? message, Exception? innerException) : base(message, innerException) { }
    }

    public class FeatureNotEnabledException : InvalidOperationException
    {
        public FeatureNotEnabledException() { }
        public FeatureNotEnabledException(string? message) : base(message) { }
        public FeatureNotEnabledException(string? message, Exception? innerException) : base(message, innerException) { }
    }

    public class PermissionException : UnauthorizedAccessException
    {
        public PermissionException(string? message) : base(message) { }
    }
}

namespace Microsoft.Maui.ApplicationModel.Communication
{
    public interface IPhoneDialer
    {
        bool IsSupported { get; }
        void Open(string number);
    }

    /// <summary>The phone's dialer: supported; Open writes the number it dials to standard output.</summary>
    public static class PhoneDialer
    {
        private static readonly IPhoneDialer Instance = new ReportingPhoneDialer();

        public static IPhoneDialer Default => Instance;

        private sealed class ReportingPhoneDialer : IPhoneDialer
        {
            public bool IsSupported => true;

            public void Open(string number)
            {
                if (string.IsNullOrWhiteSpace(number)) throw new ArgumentNullException(nameof(number));
                PhoneSettings.Report($"PhoneDialer.Open {number}");
            }
        }
    }
}
