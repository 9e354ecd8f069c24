/*
 * Shows one offer's details. OnNavigatedTo takes the offer from the "offer" navigation parameter.
 * The Offer setter then refreshes the display properties that read through it. FlipClipCommand
 * clips an offer through the API or the offers service, and ShowLocationsCommand passes the same
 * offer on to the locations page.
 */
using System;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Talsafen.Services;
using Xamarin.Essentials;
using Talsafen.Api;
using Talsafen.Models.Bybe;

namespace Talsafen.ViewModels
{
    public class OfferDetailsViewModel : ViewModelBase
    {
		IOffer _offer;
		public IOffer Offer
		{
			get { return _offer; }
			set
			{
				// The derived properties have no backing fields of their own, so a new offer must
				// raise a change for each of them before bindings re-read the values.
				if (Equals(_offer, value))
					return;

				_offer = value;
				OnPropertyChanged(nameof(ImageUrl));
				OnPropertyChanged(nameof(Description));
				OnPropertyChanged(nameof(AdditionalDetails));
				OnPropertyChanged(nameof(ExpirationDate));
				OnPropertyChanged(nameof(LocationsButtonVisible));
				OnPropertyChanged(nameof(Offer));
			}
		}

		public string ImageUrl
		{
			get
			{
				return Offer?.ImageUrl2;
			}
		}
		public string Description
		{
			get
			{
				return Offer?.Description;
			}
		}
		public string AdditionalDetails
		{
			get
			{
				return Offer?.AdditionalDetails;
			}
		}
		public string ExpirationDate
		{
			get
			{
				return Offer?.ExpirationDate;
			}
		}

		public bool LocationsButtonVisible
		{
			get
			{
				// False when no offer is set yet, so the button stays hidden until OnNavigatedTo
				// supplies one.
				return Offer?.LocationsButtonVisible ?? false;
			}
		}

		/// <summary>
		/// Converts the screen width from pixels to device-independent units. For example, 1080
		/// pixels at density 3 gives 360.
		/// </summary>
		public double Width => DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density;


		DelegateCommand _showLocationsCommand;
		public DelegateCommand ShowLocationsCommand
		{
			get { return _showLocationsCommand; }
			private set
			{
				if (Equals(_showLocationsCommand, value))
					return;

				_showLocationsCommand = value;
				OnPropertyChanged();
			}
		}

		DelegateCommand _flipClipCommand;
		public DelegateCommand FlipClipCommand
		{
			get { return _flipClipCommand; }
			private set
			{
				if (Equals(_flipClipCommand, value))
					return;

				_flipClipCommand = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Static, so every instance shares one field and each new view model overwrites it with
		/// its own injected service.
		/// </summary>
		static IOffersService _offersService;

		public OfferDetailsViewModel(IOffersService offersService,
									 INavigationService navigationService,
									 IPageDialogService pageDialogService,
									 IDeviceService deviceService,
									 IAnalyticsService analyticsService,
		                             IBybeApi bybeApi) : base(navigationService, pageDialogService, deviceService, analyticsService)
        {
			ShowLocationsCommand = new DelegateCommand(ShowLocations);
			FlipClipCommand = new DelegateCommand(FlipClip);

			_offersService = offersService;
			_bybeApi = bybeApi;
        }

		IBybeApi _bybeApi;

		/// <summary>
		/// A BybeOffer is clipped through the API, and any returned clip is appended to its Clips.
		/// Clips is created first if it is null. A null clip leaves the offer unchanged. Any other
		/// offer is passed to _offersService.TryFlipClip.
		/// </summary>
		async void FlipClip()
        {
			if (Offer is BybeOffer bybeOffer)
			{
				Clip clip = await _bybeApi.ClipOfferAsync(bybeOffer);
				if (clip != null)
				{
					if (bybeOffer.Clips == null)
						bybeOffer.Clips = new System.Collections.ObjectModel.ObservableCollection<Clip>();
					bybeOffer.Clips.Add(clip);
				}
			}
			else
			{
				_offersService.TryFlipClip(Offer);
			}
        }

        async void ShowLocations()
		{
			NavigationParameters p = new NavigationParameters();
			p.Add("offer", Offer);

			await NavigationService.NavigateAsync("locations", p);
		}

		public override void OnNavigatedTo(INavigationParameters parameters)
		{
			base.OnNavigatedTo(parameters);

			// Offer is only replaced when the key is present. Navigating back to this page without
			// an "offer" parameter therefore keeps the offer already shown.
			if (parameters.ContainsKey("offer"))
			{
				Offer = parameters.GetValue<IOffer>("offer");
			}
		}
	}
}
