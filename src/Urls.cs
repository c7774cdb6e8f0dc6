namespace MidiPlayer {
    /// <summary>
    /// Download pages are plain addresses, but each credit value packs a label and an address into
    /// one string, separated by a pipe character.
    /// </summary>
    public static class Urls {
        /// <summary>
        /// Oggenc url ;D
        /// </summary>
        public const string OGG_ENCODER_DL_PAGE = "http://www.rarewares.org/ogg-oggenc.php";

        /// <summary>
        /// MP3 lame encoder url ;D
        /// </summary>
        public const string MP3_ENCODER_DL_PAGE = "http://www.rarewares.org/mp3-lame-bundle.php";

        /// <summary>
        /// Credit url for the author.
        /// </summary>
        public const string CREDIT_URL_MIRORIA = "Miroria|https://author.example";

        /// <summary>
        /// Credit url for un4seen (homepage of BASSMIDI)
        /// </summary>
        public const string CREDIT_URL_UN4SEEN = "Un4seen|https://www.un4seen.com";

        /// <summary>
        /// Credit url for radio42 (The guy who makes .Net Wrappers for BASSMIDI)
        /// </summary>
        public const string CREDIT_URL_RADIO42 = "radio42|http://bass.radio42.com";

        /// <summary>
        /// Credit url for famfamfam, site with icons that we worship.
        /// </summary>
        public const string CREDIT_URL_FAMFAMFAM = "famfamfam|http://www.famfamfam.com/lab/icons/silk";
    }
}
