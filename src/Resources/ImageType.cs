namespace MidiPlayer.Resources {
    /// <summary>
    /// The supported image types that the resource loader can read
    /// </summary>
    public enum ImageType {
        /// <summary>
        /// Only member; callers switching on this enum handle a single format.
        /// </summary>
        Png
    }
}
