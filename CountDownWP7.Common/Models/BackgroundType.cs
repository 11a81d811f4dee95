namespace CountDownWP7.Models
{
    /// <summary>
    /// What the back of a live tile shows; saved as its number.
    /// </summary>
    public enum BackgroundType
    {
        LastUpdated,
        FreeText,
        Picture
    }
}
