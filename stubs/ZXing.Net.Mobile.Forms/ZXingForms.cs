// Stand-in for ZXing.Net.Mobile.Forms: the barcode view encodes with ZXing.Net; the scanner is a camera stand-in whose scans the device delivers.
using System;
using System.Text;
using System.Windows.Input;
using Xamarin.Forms;
using ZXing.Common;

namespace ZXing.Net.Mobile.Forms
{
    public class EncodingOptions : ZXing.Common.EncodingOptions
    {
    }

    // Reads format names with or without underscores, in any case: "Code128" is CODE_128.
    public class BarcodeFormatConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            string Key(string n) => n.Replace("_", "").ToUpperInvariant();
            foreach (BarcodeFormat f in Enum.GetValues(typeof(BarcodeFormat)))
                if (Key(f.ToString()) == Key(value ?? "")) return f;
            throw new InvalidOperationException($"Cannot convert \"{value}\" into {typeof(BarcodeFormat)}");
        }
    }

    public class ZXingBarcodeImageView : Image
    {
        public static readonly BindableProperty BarcodeFormatProperty = BindableProperty.Create(nameof(BarcodeFormat), typeof(BarcodeFormat), typeof(ZXingBarcodeImageView), BarcodeFormat.QR_CODE, propertyChanged: Changed);
        public static readonly BindableProperty BarcodeValueProperty = BindableProperty.Create(nameof(BarcodeValue), typeof(string), typeof(ZXingBarcodeImageView), null, propertyChanged: Changed);
        public static readonly BindableProperty BarcodeOptionsProperty = BindableProperty.Create(nameof(BarcodeOptions), typeof(ZXing.Common.EncodingOptions), typeof(ZXingBarcodeImageView), null, propertyChanged: Changed);

        [TypeConverter(typeof(BarcodeFormatConverter))]
        public BarcodeFormat BarcodeFormat { get => (BarcodeFormat)GetValue(BarcodeFormatProperty); set => SetValue(BarcodeFormatProperty, value); }
        public string BarcodeValue { get => (string)GetValue(BarcodeValueProperty); set => SetValue(BarcodeValueProperty, value); }
        public ZXing.Common.EncodingOptions BarcodeOptions { get => (ZXing.Common.EncodingOptions)GetValue(BarcodeOptionsProperty); set => SetValue(BarcodeOptionsProperty, value); }

        // The encoded barcode (null when there is no value or it cannot be encoded) and why encoding failed.
        public BitMatrix Matrix { get; private set; }
        public string EncodeError { get; private set; }

        static void Changed(BindableObject b, object o, object n) => ((ZXingBarcodeImageView)b).Encode();

        void Encode()
        {
            Matrix = null;
            EncodeError = null;
            if (!string.IsNullOrEmpty(BarcodeValue))
            {
                var options = BarcodeOptions ?? new ZXing.Common.EncodingOptions();
                try
                {
                    Matrix = new MultiFormatWriter().encode(BarcodeValue, BarcodeFormat,
                        options.Width > 0 ? options.Width : 300, options.Height > 0 ? options.Height : 100, options.Hints);
                }
                catch (Exception ex)
                {
                    EncodeError = ex.Message;
                }
            }
            OnPropertyChanged(nameof(Matrix));
        }
    }

    public class ZXingScannerView : View
    {
        public static readonly BindableProperty IsScanningProperty = BindableProperty.Create(nameof(IsScanning), typeof(bool), typeof(ZXingScannerView), false);
        public static readonly BindableProperty IsAnalyzingProperty = BindableProperty.Create(nameof(IsAnalyzing), typeof(bool), typeof(ZXingScannerView), true);
        public static readonly BindableProperty ResultProperty = BindableProperty.Create(nameof(Result), typeof(Result), typeof(ZXingScannerView), null, BindingMode.TwoWay);
        public static readonly BindableProperty IsTorchOnProperty = BindableProperty.Create(nameof(IsTorchOn), typeof(bool), typeof(ZXingScannerView), false);
        public static readonly BindableProperty HasTorchProperty = BindableProperty.Create(nameof(HasTorch), typeof(bool), typeof(ZXingScannerView), false);
        public static readonly BindableProperty ScanResultCommandProperty = BindableProperty.Create(nameof(ScanResultCommand), typeof(ICommand), typeof(ZXingScannerView), null);

        public bool IsScanning { get => (bool)GetValue(IsScanningProperty); set => SetValue(IsScanningProperty, value); }
        public bool IsAnalyzing { get => (bool)GetValue(IsAnalyzingProperty); set => SetValue(IsAnalyzingProperty, value); }
        public Result Result { get => (Result)GetValue(ResultProperty); set => SetValue(ResultProperty, value); }
        public bool IsTorchOn { get => (bool)GetValue(IsTorchOnProperty); set => SetValue(IsTorchOnProperty, value); }
        public bool HasTorch { get => (bool)GetValue(HasTorchProperty); set => SetValue(HasTorchProperty, value); }
        public ICommand ScanResultCommand { get => (ICommand)GetValue(ScanResultCommandProperty); set => SetValue(ScanResultCommandProperty, value); }

        // The camera saw a code: ignored unless scanning and analyzing, as a real camera would be.
        public bool DeliverScan(string text, BarcodeFormat format = BarcodeFormat.QR_CODE)
        {
            if (!IsScanning || !IsAnalyzing) return false;
            var result = new Result(text, Encoding.UTF8.GetBytes(text), null, format);
            // Sets Result and runs ScanResultCommand but raises no OnScanResult event, which the
            // library's scanner view raises for each result.
            Result = result;
            if (ScanResultCommand?.CanExecute(result) == true)
                ScanResultCommand.Execute(result);
            return true;
        }
    }

    /// <summary>
    /// Holds only a bottom label and a flash button, while the library's default overlay also has
    /// top text and shaded bars around the scan area.
    /// </summary>
    public class ZXingDefaultOverlay : Grid
    {
        public static readonly BindableProperty BottomTextProperty = BindableProperty.Create(nameof(BottomText), typeof(string), typeof(ZXingDefaultOverlay), null,
            propertyChanged: (b, o, n) => ((ZXingDefaultOverlay)b)._bottom.Text = (string)n);
        public static readonly BindableProperty ShowFlashButtonProperty = BindableProperty.Create(nameof(ShowFlashButton), typeof(bool), typeof(ZXingDefaultOverlay), false,
            propertyChanged: (b, o, n) => ((ZXingDefaultOverlay)b)._flash.IsVisible = (bool)n);
        public static readonly BindableProperty FlashCommandProperty = BindableProperty.Create(nameof(FlashCommand), typeof(ICommand), typeof(ZXingDefaultOverlay), null,
            propertyChanged: (b, o, n) => ((ZXingDefaultOverlay)b)._flash.Command = (ICommand)n);

        readonly Label _bottom = new Label { VerticalOptions = LayoutOptions.End, HorizontalTextAlignment = TextAlignment.Center };
        readonly Button _flash = new Button { Text = "Flash", IsVisible = false, VerticalOptions = LayoutOptions.Start, HorizontalOptions = LayoutOptions.End };

        public ZXingDefaultOverlay()
        {
            Children.Add(_bottom);
            Children.Add(_flash);
        }

        public string BottomText { get => (string)GetValue(BottomTextProperty); set => SetValue(BottomTextProperty, value); }
        public bool ShowFlashButton { get => (bool)GetValue(ShowFlashButtonProperty); set => SetValue(ShowFlashButtonProperty, value); }
        public ICommand FlashCommand { get => (ICommand)GetValue(FlashCommandProperty); set => SetValue(FlashCommandProperty, value); }
    }
}
