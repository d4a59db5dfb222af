// Stand-ins for plug-ins not served here: Xam.Plugins.Toast and Stormlion.PhotoBrowser print what they show;
// Xamarin.Plugin.FilePicker and Xam.Plugin.Media ask on standard input for the path of a real file (empty: cancelled);
// Plugin.GoogleClient stands for Google's sign-in service, which is not rebuilt: it answers that sign-in is not available.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Plugin.Toast.Abstractions
{
    public enum ToastLength { Short, Long }
}

namespace Plugin.Toast
{
    public class CrossToastPopUp
    {
        public static CrossToastPopUp Current { get; } = new CrossToastPopUp();
        /// <summary>
        /// length is ignored; the real plug-in uses it for how long the toast stays.
        /// </summary>
        public void ShowToastSuccess(string message, Abstractions.ToastLength length) => Console.WriteLine("[toast] " + message);
    }
}

namespace Stormlion.PhotoBrowser
{
    public class Photo
    {
        public string URL { get; set; }
        public string Title { get; set; }
    }

    public class PhotoBrowser
    {
        public List<Photo> Photos { get; set; }
        public void Show() => Photos.ForEach(photo => Console.WriteLine($"[photo] {photo.Title}: {photo.URL}"));
    }
}

namespace Plugin.FilePicker.Abstractions
{
    public class FileData
    {
        public FileData(string filePath) { FilePath = filePath; }
        public string FilePath { get; }
        public Stream GetStream() => File.OpenRead(FilePath);
    }
}

namespace Plugin.FilePicker
{
    public class CrossFilePicker
    {
        public static CrossFilePicker Current { get; } = new CrossFilePicker();

        public Task<Abstractions.FileData> PickFile()
        {
            var path = Dialog.Ask("[file] Path of the file to pick:");
            // The path is not checked: a missing file fails only when GetStream opens it, whereas
            // the real picker returns a file the user chose from storage.
            return Task.FromResult(string.IsNullOrEmpty(path) ? null : new Abstractions.FileData(path));
        }
    }
}

namespace Plugin.Media.Abstractions
{
    public class StoreCameraMediaOptions
    {
        public string Name { get; set; }
        public bool AllowCropping { get; set; }
        public bool SaveMetaData { get; set; }
    }

    public class MediaFile
    {
        public MediaFile(string path) { Path = path; }
        public string Path { get; }
        public Stream GetStream() => File.OpenRead(Path);
    }
}

namespace Plugin.Media
{
    public class CrossMedia
    {
        public static CrossMedia Current { get; } = new CrossMedia();

        public Task<Abstractions.MediaFile> TakePhotoAsync(Abstractions.StoreCameraMediaOptions options)
        {
            // AllowCropping and SaveMetaData are ignored, and Name only appears in the question.
            var path = Dialog.Ask($"[camera] Path of the photo to take as {options.Name}:");
            return Task.FromResult(string.IsNullOrEmpty(path) ? null : new Abstractions.MediaFile(path));
        }
    }
}

namespace Plugin.GoogleClient.Shared
{
    public interface IGoogleClientManager
    {
        Task<GoogleResponse> LoginAsync();
    }

    public class GoogleResponse
    {
        public GoogleResponse(string message) { Message = message; }
        public string Message { get; }
    }
}

namespace Plugin.GoogleClient
{
    public static class CrossGoogleClient
    {
        public static Shared.IGoogleClientManager Current { get; } = new GoogleClientManager();

        sealed class GoogleClientManager : Shared.IGoogleClientManager
        {
            public Task<Shared.GoogleResponse> LoginAsync() =>
                Task.FromResult(new Shared.GoogleResponse("Google sign-in is not available here."));
        }
    }
}
