// Stand-in for CommunityToolkit.Maui (and .Core): speech to text, file saver, toast, and the types of the namespaces the pages import.
using System.Collections.ObjectModel;
using System.Globalization;
using Microsoft.Maui.Controls;

namespace CommunityToolkit.Maui.Media
{
    public sealed class SpeechToTextResult
    {
        public SpeechToTextResult(string text, Exception exception)
        {
            Text = text;
            Exception = exception;
        }
        public string Text { get; }
        public Exception Exception { get; }
        public bool IsSuccessful => Exception == null;
    }

    public sealed class SpeechToTextRecognitionResultCompletedEventArgs : EventArgs
    {
        public SpeechToTextRecognitionResultCompletedEventArgs(string recognitionResult) { RecognitionResult = recognitionResult; }
        public string RecognitionResult { get; }
    }

    public interface ISpeechToText
    {
        event EventHandler<SpeechToTextRecognitionResultCompletedEventArgs> RecognitionResultCompleted;

        /// <summary>Listens for one utterance and returns it; cancelling gives a failed result.</summary>
        Task<SpeechToTextResult> ListenAsync(CultureInfo culture, IProgress<string> recognitionResult, CancellationToken cancellationToken);

        /// <summary>Starts listening; the next utterance raises RecognitionResultCompleted and ends listening.</summary>
        Task StartListenAsync(CultureInfo culture, CancellationToken cancellationToken);

        Task StopListenAsync(CancellationToken cancellationToken);
    }

    /// <summary>
    /// The microphone. <see cref="Hear"/> is the person saying something: the listening call hears it.
    /// </summary>
    public static class SpeechToText
    {
        private static readonly Implementation Instance = new();

        public static ISpeechToText Default => Instance;

        /// <summary>Whether a ListenAsync or StartListenAsync is waiting for speech.</summary>
        public static bool IsListening => Instance.IsListening;

        /// <summary>
        /// The person says <paramref name="text"/>: the listening call gets it as recognised
        /// (partial result, then result). Returns false when nothing is listening.
        /// </summary>
        public static bool Hear(string text) => Instance.Hear(text);

        private sealed class Implementation : ISpeechToText
        {
            private readonly object gate = new();
            private TaskCompletionSource<string> pending;
            private IProgress<string> progress;
            private bool started;

            public event EventHandler<SpeechToTextRecognitionResultCompletedEventArgs> RecognitionResultCompleted;

            public bool IsListening
            {
                get { lock (gate) return started || pending != null; }
            }

            /// <summary>
            /// The culture is ignored, and the text passed to Hear comes back exactly as given. The
            /// toolkit instead recognises real speech in the requested culture.
            /// </summary>
            public async Task<SpeechToTextResult> ListenAsync(CultureInfo culture, IProgress<string> recognitionResult, CancellationToken cancellationToken)
            {
                var tcs = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
                lock (gate)
                {
                    pending?.TrySetCanceled();
                    pending = tcs;
                    progress = recognitionResult;
                }
                try
                {
                    using (cancellationToken.Register(() => tcs.TrySetCanceled(cancellationToken)))
                        return new SpeechToTextResult(await tcs.Task, null);
                }
                catch (OperationCanceledException e)
                {
                    return new SpeechToTextResult(null, e);
                }
                finally
                {
                    lock (gate)
                    {
                        if (pending == tcs) { pending = null; progress = null; }
                    }
                }
            }

            public Task StartListenAsync(CultureInfo culture, CancellationToken cancellationToken)
            {
                cancellationToken.ThrowIfCancellationRequested();
                lock (gate) started = true;
                return Task.CompletedTask;
            }

            public Task StopListenAsync(CancellationToken cancellationToken)
            {
                lock (gate) started = false;
                return Task.CompletedTask;
            }

            public bool Hear(string text)
            {
                TaskCompletionSource<string> tcs;
                IProgress<string> partial;
                bool raise;
                lock (gate)
                {
                    tcs = pending;
                    partial = progress;
                    pending = null;
                    progress = null;
                    raise = started;
                    started = false;
                }
                if (tcs == null && !raise)
                    return false;
                partial?.Report(text);
                tcs?.TrySetResult(text);
                if (raise)
                    RecognitionResultCompleted?.Invoke(this, new SpeechToTextRecognitionResultCompletedEventArgs(text));
                return true;
            }
        }
    }
}

namespace CommunityToolkit.Maui.Storage
{
    public sealed class FileSaverResult
    {
        public FileSaverResult(string filePath, Exception exception)
        {
            FilePath = filePath;
            Exception = exception;
        }
        public string FilePath { get; }
        public Exception Exception { get; }
        public bool IsSuccessful => Exception == null;
    }

    public interface IFileSaver
    {
        Task<FileSaverResult> SaveAsync(string fileName, Stream stream, CancellationToken cancellationToken = default);
    }

    /// <summary>Saves where the person would pick: the folder <see cref="Folder"/> (default: a temp folder).</summary>
    public static class FileSaver
    {
        public static string Folder { get; set; } = Path.Combine(Path.GetTempPath(), "soldetro-saved");

        public static IFileSaver Default { get; } = new Implementation();

        private sealed class Implementation : IFileSaver
        {
            /// <summary>
            /// No picker is shown. The file goes straight into Folder under the last segment of
            /// fileName and replaces any file there with that name, whereas the toolkit lets the
            /// person choose where to save.
            /// </summary>
            public async Task<FileSaverResult> SaveAsync(string fileName, Stream stream, CancellationToken cancellationToken = default)
            {
                try
                {
                    Directory.CreateDirectory(Folder);
                    string path = Path.Combine(Folder, Path.GetFileName(fileName));
                    await using (var file = File.Create(path))
                        await stream.CopyToAsync(file, cancellationToken);
                    return new FileSaverResult(path, null);
                }
                catch (Exception e)
                {
                    return new FileSaverResult(null, e);
                }
            }
        }
    }
}

namespace CommunityToolkit.Maui.Core
{
    public enum ToastDuration { Short, Long }

    public interface IToast
    {
        Task Show(CancellationToken token = default);
    }
}

namespace CommunityToolkit.Maui.Alerts
{
    /// <summary>A short message; showing it prints "[toast] text".</summary>
    public class Toast : Core.IToast
    {
        public string Text { get; private init; }
        public Core.ToastDuration Duration { get; private init; }

        /// <summary>
        /// textSize is dropped. Duration is kept but Show never uses it, and nothing appears on
        /// screen, unlike the toolkit's toast.
        /// </summary>
        public static Core.IToast Make(string message, Core.ToastDuration duration = Core.ToastDuration.Short, double textSize = 14) =>
            new Toast { Text = message, Duration = duration };

        public Task Show(CancellationToken token = default)
        {
            Console.Out.WriteLine("[toast] " + Text);
            return Task.CompletedTask;
        }
    }
}

namespace CommunityToolkit.Maui.Core.Extensions
{
    public static class ObservableCollectionExtensions
    {
        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> collection) => new(collection);
    }
}

namespace CommunityToolkit.Maui.Core.Platform
{
    public static class KeyboardExtensions
    {
        /// <summary>A headless phone shows no soft keyboard: there is nothing left to hide.</summary>
        public static Task<bool> HideKeyboardAsync(this Microsoft.Maui.ITextInput targetView, CancellationToken token) => Task.FromResult(true);
    }
}

namespace CommunityToolkit.Maui.Converters
{
    public class InvertedBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is bool b ? !b : value;
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => value is bool b ? !b : value;
    }
}

namespace CommunityToolkit.Maui.Behaviors
{
    /// <summary>Colours the status bar; a headless phone has none to colour.</summary>
    public class StatusBarBehavior : Behavior<Page> { }
}

namespace CommunityToolkit.Maui.Views
{
    /// <summary>Content shown over a page.</summary>
    public class Popup : ContentView { }
}
