/*
 * Builds a 12-digit UPC-A string from a card number: a leading "4", ten of the card's digits, and
 * a computed check digit. CheckDigit weights alternate digits by 3 and 1, then returns the amount
 * that lifts the weighted sum to a multiple of ten.
 */
using System.Collections.Generic;
using System.Linq;

namespace Talsafen.Helpers
{
    public static class BarcodeUtils
    {
        public static string To2UPC_A(string cardNumber)
        {
            // Short input returns twelve zeros rather than throwing, because Substring(6, 10)
            // needs at least 16 characters.
            if (string.IsNullOrWhiteSpace(cardNumber) || cardNumber.Length < 16)
                return "000000000000";

            // Takes characters 6 to 15 (0-based), giving an 11-digit body that the check digit
            // extends to 12.
            var upc = "4" + cardNumber.Substring(6, 10);
            return upc + CheckDigit(upc).ToString();
        }

        public static int CheckDigit(string str)
        {
            // A non-digit character makes int.Parse throw.
            var strNum = str.ToCharArray().Select(x => int.Parse(x.ToString())).ToList();
            var oddStrNum = new List<int>();
            var evenStrNum = new List<int>();

            for (int i = 0; i < strNum.Count; i++)
            {
                // i is 0 based so this works opposite as expected.
                if (i % 2 == 0)
                    evenStrNum.Add(strNum[i]);
                else
                    oddStrNum.Add(strNum[i]);

            }

            // Even 0-based indexes are UPC positions 1,3,5..., weighted by 3. Example
            // "03600029145": 3*14+16=58, 58%10=8, check 2.
            int sum = (evenStrNum.Sum() * 3 + oddStrNum.Sum()) % 10;

            // The outer % 10 turns a remainder of 0 into check digit 0 rather than 10.
            return (10 - sum) % 10;
        }
    }
}
