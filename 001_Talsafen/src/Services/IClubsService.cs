/*
 * Pairs a settable observable collection of clubs with an asynchronous update that takes a card
 * number.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Talsafen.Models;

namespace Talsafen.Services
{
	public interface IClubsService
	{
		ObservableCollection<Club> Clubs { get; set; }
		Task UpdateClubs(string cardNumber);
	}
}
