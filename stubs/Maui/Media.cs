// Stand-in for MAUI Essentials MediaPicker (Microsoft.Maui.Media): the camera and the gallery both
// return the photo file named by GARDANOR_PHOTO (read at call time); null when it is not set.
using Microsoft.Maui.Storage;

namespace Microsoft.Maui.Media
{
    public interface IMediaPicker
    {
        bool IsCaptureSupported { get; }
        Task<FileResult?> CapturePhotoAsync();
        Task<FileResult?> PickPhotoAsync();
    }

    public static class MediaPicker
    {
        private static readonly IMediaPicker Instance = new ConfiguredMediaPicker();

        public static IMediaPicker Default => Instance;

        private sealed class ConfiguredMediaPicker : IMediaPicker
        {
            public bool IsCaptureSupported => true;

            public Task<FileResult?> CapturePhotoAsync() => Task.FromResult(Take("camera"));

            public Task<FileResult?> PickPhotoAsync() => Task.FromResult(Take("gallery"));

            private static FileResult? Take(string source)
            {
                var path = PhoneSettings.ReadPhotoPath();
                if (path is null)
                {
                    PhoneSettings.Report($"{source}: no photo ({PhoneSettings.PhotoVariable} not set), cancelled");
                    return null;
                }
                var full = Path.GetFullPath(path);
                if (!File.Exists(full))
                {
                    Console.Error.WriteLine($"[phone] {source}: {PhoneSettings.PhotoVariable} names a missing file: {full}; cancelled");
                    return null;
                }
                PhoneSettings.Report($"{source}: {full}");
                return new FileResult(full);
            }
        }
    }
}
