/*
 * Bit flags for filtering offers: Alcohol is 1, Tobacco is 2 and Clipped is 4, and
 * AlcoholAndTobacco is 3, combining the first two.
 */
using System;

namespace Talsafen.Helpers {
  [Flags]
  public enum OffersFilterFlag {
    NotRestricted = 0,
    Alcohol = 1,
    Tobacco = 2,
    AlcoholAndTobacco = Alcohol | Tobacco,
    Clipped = 4
  }
}
