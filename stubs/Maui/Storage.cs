// Stand-in for MAUI Essentials storage (Microsoft.Maui.Storage): SecureStorage kept in memory for
// one device (one static thread-safe dictionary), FileSystem.CacheDirectory, and FileResult.
using System.Collections.Concurrent;

namespace Microsoft.Maui.Storage
{
    /// <summary>Key/value store for small secrets.</summary>
    public interface ISecureStorage
    {
        Task<string?> GetAsync(string key);
        Task SetAsync(string key, string value);
        bool Remove(string key);
        void RemoveAll();
    }

    /// <summary>The device's secure storage (in memory here; one device per process).</summary>
    public static class SecureStorage
    {
        private static readonly ISecureStorage Instance = new InMemorySecureStorage();

        public static ISecureStorage Default => Instance;

        public static Task<string?> GetAsync(string key) => Default.GetAsync(key);

        public static Task SetAsync(string key, string value) => Default.SetAsync(key, value);

        private sealed class InMemorySecureStorage : ISecureStorage
        {
            private static readonly ConcurrentDictionary<string, string> Values = new(StringComparer.Ordinal);

            public Task<string?> GetAsync(string key)
            {
                CheckKey(key);
                return Task.FromResult(Values.TryGetValue(key, out var v) ? v : null);
            }

            public Task SetAsync(string key, string value)
            {
                CheckKey(key);
                ArgumentNullException.ThrowIfNull(value);
                Values[key] = value;
                return Task.CompletedTask;
            }

            public bool Remove(string key)
            {
                CheckKey(key);
                return Values.TryRemove(key, out _);
            }

            public void RemoveAll() => Values.Clear();

            private static void CheckKey(string key)
            {
                if (string.IsNullOrWhiteSpace(key)) throw new ArgumentNullException(nameof(key));
            }
        }
    }

    /// <summary>The device's file system locations.</summary>
    public static class FileSystem
    {
        /// <summary>A writable cache folder (created on first use).</summary>
        public static string CacheDirectory
        {
            get
            {
                var dir = Path.Combine(Path.GetTempPath(), "gardanor-mobile", "cache");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
    }

    /// <summary>A file handed to the app (here: by the media picker).</summary>
    public class FileResult
    {
        public FileResult(string fullPath)
        {
            if (string.IsNullOrWhiteSpace(fullPath)) throw new ArgumentNullException(nameof(fullPath));
            FullPath = fullPath;
            FileName = Path.GetFileName(fullPath);
        }

        public string FullPath { get; }

        public string FileName { get; set; }

        /// <summary>Opens the file for reading; the caller disposes the stream.</summary>
        public Task<Stream> OpenReadAsync() =>
            Task.FromResult<Stream>(new FileStream(FullPath, FileMode.Open, FileAccess.Read, FileShare.Read));
    }
}
