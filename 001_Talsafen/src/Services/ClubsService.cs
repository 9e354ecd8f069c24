/*
 * Fetches a card's club status through the injected API and keeps the returned clubs in Clubs,
 * which UpdateClubs replaces with a new collection on each call.
 */
using Talsafen.Api;
using Talsafen.Models;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Talsafen.Services
{
	public class ClubsService : IClubsService
    {
		private IKickbackApi _api;

		public ObservableCollection<Club> Clubs { get;set;} = new ObservableCollection<Club>();


		public ClubsService(IKickbackApi api)
        {
			_api = api;
        }



		public async Task UpdateClubs(string cardNumber)
        {
			var resp = await _api.GetCardClubStatus(cardNumber);

			// A null response or null Data gives an empty collection, so this method never sets
			// Clubs to null.
			if (resp?.Data == null)
            {
				this.Clubs = new ObservableCollection<Club>();
            }
			else
            {
				this.Clubs = new ObservableCollection<Club>(resp.Data);
            }
		}
    }
}
