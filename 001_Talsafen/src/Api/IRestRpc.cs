/*
 * Declares a name-value RPC client. Call returns a result typed as a class R, and Request returns
 * a string. Both take an optional path that defaults to null.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Talsafen.Models;

namespace Talsafen.Api
{
  public interface IRestRpc
  {
    Task<R> Call<R>(List<NameValue> nvc, string path = null) where R : class;

    Task<string> Request(List<NameValue> nvc, string path = null);

    string Token {get;set;}
  }
}
