using System;

namespace Talsafen.Extensions
{
    public static class DateTimeExtensions
    {
        public static int GetAge(this DateTime birthDate)
        {
            var today = DateTime.Now;

            // Whole years from the calendar year difference, less one if this year's birthday is
            // still ahead by month and day.
            var age = today.Year - birthDate.Year;
            // True converts to 1, false to 0.
            var birthdayAhead = Convert.ToInt32(today.Month < birthDate.Month || (today.Month == birthDate.Month && today.Day < birthDate.Day));
            age = age - birthdayAhead;

            return age;
        }
    }
}
