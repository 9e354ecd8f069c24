/*
 * Holds one side-menu entry: its label and icon, the Prism navigation target and its parameters,
 * and flags for logged-in-only and modal display.
 */
using Prism.Navigation;

namespace Talsafen.Models
{
    /// <summary>
    /// One entry of the side menu.
    /// </summary>
    public class HomeMenuItem
    {
        public string Title { get; set; }
        public string Icon { get; set; }
        public string NavigationId { get; set; }
        public NavigationParameters NavigationParameters { get; set; }
        public bool IsForLoggedInOnly { get; set; }
        public bool IsModal { get; set; }
    }
}
