// Stand-in for FFImageLoading.Forms: CachedImage as a Forms Image that fetches URI sources and reports failures through ErrorCommand.
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public static class CachedImageEvents
    {
        public class ErrorEventArgs : EventArgs
        {
            public ErrorEventArgs(Exception exception) => Exception = exception;
            public Exception Exception { get; }
        }
    }

    public class CachedImage : Image
    {
        static readonly HttpClient Http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        public static readonly BindableProperty DownsampleToViewSizeProperty = BindableProperty.Create(nameof(DownsampleToViewSize), typeof(bool), typeof(CachedImage), false);
        public static readonly BindableProperty ErrorPlaceholderProperty = BindableProperty.Create(nameof(ErrorPlaceholder), typeof(ImageSource), typeof(CachedImage), null);
        public static readonly BindableProperty ErrorCommandProperty = BindableProperty.Create(nameof(ErrorCommand), typeof(ICommand), typeof(CachedImage), null);

        public bool DownsampleToViewSize { get => (bool)GetValue(DownsampleToViewSizeProperty); set => SetValue(DownsampleToViewSizeProperty, value); }
        public ImageSource ErrorPlaceholder { get => (ImageSource)GetValue(ErrorPlaceholderProperty); set => SetValue(ErrorPlaceholderProperty, value); }
        public ICommand ErrorCommand { get => (ICommand)GetValue(ErrorCommandProperty); set => SetValue(ErrorCommandProperty, value); }


        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == SourceProperty.PropertyName)
            {
                if (Source is UriImageSource uri)
                    _ = LoadAsync(uri);
            }
        }

        async Task LoadAsync(UriImageSource source)
        {
            try
            {
                // Only the status is checked and the body is dropped, so nothing is decoded or
                // cached, and a failure never shows ErrorPlaceholder. FFImageLoading instead
                // caches the loaded image and shows that placeholder on error.
                using (var response = await Http.GetAsync(source.Uri).ConfigureAwait(false))
                    response.EnsureSuccessStatusCode();
            }
            catch (Exception ex)
            {
                Device.BeginInvokeOnMainThread(() => { if (Source == source) ReportError(ex); });
            }
        }

        void ReportError(Exception exception)
        {
            var args = new CachedImageEvents.ErrorEventArgs(exception);
            if (ErrorCommand?.CanExecute(args) == true)
                ErrorCommand.Execute(args);
        }
    }
}

namespace FFImageLoading.Work
{
    // OfferBase.cs imports this namespace without using a type from it.
    internal static class NamespaceMarker { }
}
