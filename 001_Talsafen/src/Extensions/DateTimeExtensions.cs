using System;

namespace Talsafen.Extensions
{
    public static class DateTimeExtensions
    {
        public static int GetAge(this DateTime birthDate)
        {
            var today = DateTime.Now;

            // Whole years from the calendar year difference, less one if this year's birthday is
            // still ahead by day of year.
            var age = today.Year - birthDate.Year;
            // True converts to 1, false to 0. Comparing by day of year can be off by one day
            // around leap years.
            var dayOfYear = Convert.ToInt32(today.DayOfYear < birthDate.DayOfYear);
            age = age - dayOfYear;

            return age;
        }
    }
}
