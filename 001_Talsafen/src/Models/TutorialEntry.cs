namespace Talsafen.Models
{
    /// <summary>
    /// One page of the tutorial: a picture and its caption.
    /// </summary>
    public class TutorialEntry
    {
        public string Image { get; set; }
        public string Text { get; set; }
    }
}
