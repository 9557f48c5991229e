// Stand-in for Microsoft App Center Crashes (package Microsoft.AppCenter.Crashes).
// App Center cannot be reached on this machine; TrackError writes the exception to standard error.
// Written only from the app's calls: Crashes.TrackError(exception).
using System.Collections.Generic;

namespace Microsoft.AppCenter.Crashes
{
    /// <summary>Reports handled errors. Here: writes them to standard error.</summary>
    public static class Crashes
    {
        private static readonly object Gate = new();

        /// <summary>Records a handled exception (written to standard error with any properties).</summary>
        public static void TrackError(Exception exception, IDictionary<string, string>? properties = null)
        {
            if (exception is null) return;
            lock (Gate)
            {
                var err = Console.Error;
                err.WriteLine($"[AppCenter.Crashes] {DateTime.UtcNow:O} TrackError: {exception}");
                if (properties != null)
                {
                    foreach (var kv in properties)
                        err.WriteLine($"[AppCenter.Crashes]   {kv.Key} = {kv.Value}");
                }
                err.Flush();
            }
        }
    }
}
