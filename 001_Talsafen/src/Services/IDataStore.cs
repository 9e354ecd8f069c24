/*
 * Declares generic asynchronous add, update, delete and fetch operations for items of type T, with
 * single items addressed by a string id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Talsafen.Services
{
	public interface IDataStore<T>
	{
		Task<bool> AddItemAsync(T item);
		Task<bool> UpdateItemAsync(T item);
		Task<bool> DeleteItemAsync(string id);
		Task<T> GetItemAsync(string id);
		/// <summary>
		/// forceRefresh defaults to false, so a plain call passes false.
		/// </summary>
		Task<IEnumerable<T>> GetItemsAsync(bool forceRefresh = false);
	}
}
