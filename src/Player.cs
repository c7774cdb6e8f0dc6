namespace MidiPlayer {
    /// <summary>
    /// Specifies what the repeating behavior of the player should be after the current track or playlist has ended.
    /// </summary>
    public enum PlayerRepeat {
        /// <summary>
        /// Don't repeat
        /// </summary>
        Disabled,

        /// <summary>
        /// Only current track.
        /// </summary>
        Track,

        /// <summary>
        /// The full playlist.
        /// </summary>
        Playlist
    }
}
