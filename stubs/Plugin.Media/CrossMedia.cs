// Stand-in for Plugin.Media (Xam.Plugin.Media is not served here). There is no camera or gallery
// on this machine: both hand back the picture file that the PLUGIN_MEDIA_PHOTO environment
// variable names, and nothing, as a cancelled pick, when it names none.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static Media Current { get; } = new Media();
    }

    public class Media
    {
        public Task<bool> Initialize() => Task.FromResult(true);

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options) => PickPhotoAsync();

        public Task<MediaFile> PickPhotoAsync()
        {
            var path = Environment.GetEnvironmentVariable("PLUGIN_MEDIA_PHOTO");
            return Task.FromResult(string.IsNullOrEmpty(path) ? null : new MediaFile(path));
        }
    }
}

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize
    {
        Small
    }

    public class StoreCameraMediaOptions
    {
        public string Directory { get; set; }

        public string Name { get; set; }

        public PhotoSize PhotoSize { get; set; }
    }

    public class MediaFile
    {
        private readonly string _path;

        public MediaFile(string path)
        {
            _path = path;
        }

        public Stream GetStream() => File.OpenRead(_path);
    }
}
