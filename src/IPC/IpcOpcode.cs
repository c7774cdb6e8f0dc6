namespace MidiPlayer.IPC {
    /// <summary>
    /// Values are fixed explicitly and sent between instances, so existing numbers must not be
    /// renumbered.
    /// </summary>
    public enum IpcOpcode : ushort {
        /// <summary>
        /// Ordering the main instance to take focus, no arguments
        /// </summary>
        FocusMainInstance = 1,

        /// <summary>
        /// Ordering the main instance to open a file and play it, arguments are the unicode coded file paths.
        /// </summary>
        OpenMidiFile = 2
    }
}
