/*
 * Resolves a resource name to namespace, name and extension, and gives null when no such resource
 * exists; an image is copied into a new Bitmap so that it stays usable after the stream it was
 * read from is disposed.
 */
using System.Drawing;
using System.IO;

namespace MidiPlayer.Resources {
    /// <summary>
    /// Reads the images and icons embedded under Resources, by their names ("Silk.music", "Misc.MidiPlayer").
    /// </summary>
    public static class ResourceLoader {
        private static Stream Open(string name, string extension) {
            // LoadIcon("Misc.MidiPlayer") asks here for MidiPlayer.Resources.Misc.MidiPlayer.ico.
            return typeof(ResourceLoader).Assembly.GetManifestResourceStream(typeof(ResourceLoader).Namespace + "." + name + "." + extension);
        }

        public static Image LoadImage(string name, ImageType type) {
            using (var stream = Open(name, type.ToString().ToLower())) {
                if (stream == null) return null;
                using (var image = Image.FromStream(stream))
                    return new Bitmap(image);
            }
        }

        public static Icon LoadIcon(string name) {
            using (var stream = Open(name, "ico"))
                return (stream == null) ? null : new Icon(stream);
        }
    }
}
