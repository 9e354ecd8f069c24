/*
 * A transaction record: card, name, quantity, points and address fields are settable. Date, Time
 * and PointsLabel are read-only strings, and DateTime is a read-only typed value.
 */
using System;
using Talsafen.Helpers;

namespace Talsafen.Models
{
	public interface ITransaction
	{
		string CardNumber {get;set;}
		string Name { get; set; }
		string Date { get;}
		string Time { get; }
		string Quantity {get;set;}
		string Points { get; set; }
		string Address {get;set;}
		string City { get; set; }
		string State {get;set;}
		string Zip {get;set;}
		string Country {get;set;}
		string Phone {get;set;}
		string PointsLabel {get;}
		DateTime DateTime { get;}
	}

}
