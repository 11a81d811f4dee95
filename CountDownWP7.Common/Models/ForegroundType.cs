namespace CountDownWP7.Models
{
    /// <summary>
    /// The text colour of a live tile's front: White draws TileClock, any other Tile2Clock.
    /// </summary>
    public enum ForegroundType
    {
        White,
        Black
    }
}
