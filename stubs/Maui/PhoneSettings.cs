// Stand-in for the phone (MAUI Essentials): where the simulated device reads its settings.
// The location and the camera/gallery photo come from environment variables read at call time.
using System.Globalization;

namespace Microsoft.Maui
{
    internal static class PhoneSettings
    {
        /// <summary>"lat,lon" in invariant culture, e.g. "41.0082,28.9784". Unset or empty: location is off.</summary>
        public const string LocationVariable = "GARDANOR_LOCATION";

        /// <summary>Path of the image file the camera and the gallery return. Unset or empty: none (null).</summary>
        public const string PhotoVariable = "GARDANOR_PHOTO";

        /// <summary>The configured location, or null when location is off. Throws FormatException when malformed.</summary>
        public static (double Latitude, double Longitude)? ReadLocation()
        {
            var raw = Environment.GetEnvironmentVariable(LocationVariable);
            if (string.IsNullOrWhiteSpace(raw)) return null;
            var parts = raw.Split(',', StringSplitOptions.TrimEntries);
            if (parts.Length != 2
                || !double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var lat)
                || !double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var lon)
                || lat < -90 || lat > 90 || lon < -180 || lon > 180)
            {
                throw new FormatException($"{LocationVariable} must be \"lat,lon\" (e.g. \"41.0082,28.9784\"), got \"{raw}\".");
            }
            return (lat, lon);
        }

        /// <summary>The configured photo path, or null when none is set.</summary>
        public static string? ReadPhotoPath()
        {
            var raw = Environment.GetEnvironmentVariable(PhotoVariable);
            return string.IsNullOrWhiteSpace(raw) ? null : raw.Trim();
        }

        private static readonly object OutGate = new();

        /// <summary>Writes what the phone was asked to do to standard output.</summary>
        public static void Report(string message)
        {
            lock (OutGate)
            {
                Console.Out.WriteLine($"[phone] {message}");
                Console.Out.Flush();
            }
        }
    }
}
