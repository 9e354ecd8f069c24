using Prism.Mvvm;
using Prism.Navigation;

namespace Talsafen.ViewModels
{
    /// <summary>
    /// Takes its InfoPopupArgs from the navigation parameters during initialization and exposes
    /// them as Args for binding.
    /// </summary>
    public class InfoPopupViewModel : BindableBase, IInitialize
    {
        InfoPopupArgs _infoArgs;
        public InfoPopupArgs Args
        {
            get { return _infoArgs; }
            private set { SetProperty(ref _infoArgs, value); }
        }

        public InfoPopupViewModel() { }

        void IInitialize.Initialize(INavigationParameters parameters)
        {
            if (parameters.TryGetValue("infoPopup", out InfoPopupArgs infoArgs))
            {
                Args = infoArgs;
            }
            else
            {
                // Without an "infoPopup" entry of type InfoPopupArgs, initialization throws, so
                // callers should build their parameters with New_NavigationParameters.
                throw new System.Exception("InfoPopupViewModel was opened with out InfoPopupArgs");
            }
        }
    }
}
