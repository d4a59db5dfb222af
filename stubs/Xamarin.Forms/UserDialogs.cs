// Stand-in for Acr.UserDialogs (not served here): the phone's dialogs on the console. Alerts and toasts print a line;
// a confirmation or an action sheet prints its question and reads the user's answer as a line from standard input.
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Acr.UserDialogs
{
    public class UserDialogs
    {
        public static UserDialogs Instance { get; } = new UserDialogs();

        public IDisposable Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true) => new Progress();

        public void Alert(string message, string title = null, string okText = null) => Console.WriteLine("[alert] " + message);

        public void Toast(string title) => Console.WriteLine("[toast] " + title);

        public Task<bool> ConfirmAsync(string message, string title = null, string okText = "OK", string cancelText = "Cancel", CancellationToken? cancelToken = null) =>
            Task.FromResult(string.Equals(Dialog.Ask($"[confirm] {title}: {message} [{okText} | {cancelText}]"), okText, StringComparison.OrdinalIgnoreCase));

        public Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons) =>
            Task.FromResult(Dialog.Ask($"[choose] {title}: {string.Join(" | ", buttons)} [{cancel}]"));

        sealed class Progress : IDisposable
        {
            public void Dispose() { }
        }
    }
}
