/*
 * Slides a Frame down into place when it becomes visible and back up above its own top edge when
 * it is about to be hidden. OnAttachedTo parks the frame off-screen and hooks PropertyChanging and
 * PropertyChanged, which react only to IsVisible. OnDetachingFrom unhooks both handlers.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Talsafen.Behaviors {
  public class SlideInOutBehavior : Behavior<Frame> {
    private Frame _frame;

    private uint desiredDuration = 750;
    private uint DesiredDuration {
      get {
        return desiredDuration;
      }
      set {
        if (desiredDuration == value) return;
        desiredDuration = value;
        OnPropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(DesiredDuration)));
      }
    }

    protected override void OnAttachedTo(Frame bindable) {
      base.OnAttachedTo(bindable);
      _frame = bindable;
      // Moving up by Y plus Height puts the frame's bottom edge at the parent's top; for example,
      // Y 20 and Height 80 give TranslationY -100.
      _frame.TranslationY = -_frame.Y - _frame.Height;
      _frame.PropertyChanging += OnPropertyChanging;
      _frame.PropertyChanged += OnPropertyChanged;
    }

    /// <summary>
    /// PropertyChanging fires before the new value is set, so IsVisible still being true here means
    /// the frame is about to hide.
    /// </summary>
    private async void OnPropertyChanging(object sender, PropertyChangingEventArgs e) {
      if (e.PropertyName != "IsVisible") return;
      if (!_frame.IsVisible) return;
      await CloseBanner();
    }

    private async void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
      if (e.PropertyName != "IsVisible") return;
      if (!_frame.IsVisible) return;
      await AnimateBanner();
    }

    protected override void OnDetachingFrom(Frame bindable) {
      _frame.PropertyChanging -= OnPropertyChanging;
      _frame.PropertyChanged -= OnPropertyChanged;
      _frame = null;
      base.OnDetachingFrom(bindable);
    }

    private async Task AnimateBanner() {
      _frame.TranslationY = -_frame.Y - _frame.Height;
      await _frame.TranslateTo(0, 0, 500, Easing.CubicOut);
    }

    private async Task CloseBanner() {
      await _frame.TranslateTo(0, -_frame.Y - _frame.Height, 500, Easing.CubicIn);
    }
  }
}
