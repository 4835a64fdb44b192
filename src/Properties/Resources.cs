/*
 * Loads embedded PNG images by name: each property hands its own identifier, through nameof, to
 * Load, which builds the manifest resource name, decodes the stream and returns an independent
 * copy. No image is cached, so every read of a property runs the full load again.
 */
using System.Drawing;

namespace avitest04.Properties
{
    /// <summary>
    /// The controller's button images and the track bar indicator. The PNGs under Resources/ are
    /// blank placeholders. Each get returns a new Bitmap, so a caller may dispose the one it replaces.
    /// </summary>
    internal static class Resources
    {
        private static Bitmap Load(string name)
        {
            // The name is the namespace prefix, then the property name, then ".png"; for example
            // _01a becomes "avitest04.Properties.Resources._01a.png". It must match the embedded
            // file name exactly, and GetManifestResourceStream returns null when nothing matches.
            using var stream = typeof(Resources).Assembly.GetManifestResourceStream("avitest04.Properties.Resources." + name + ".png");
            using var image = Image.FromStream(stream);
            // GDI+ needs the source stream for as long as an Image made from it lives. Copying
            // into a new Bitmap lets both the stream and the decoded image be disposed when the
            // method returns.
            return new Bitmap(image);
        }

        internal static Bitmap _01a => Load(nameof(_01a));
        internal static Bitmap _01b => Load(nameof(_01b));
        internal static Bitmap _02a => Load(nameof(_02a));
        internal static Bitmap _02b => Load(nameof(_02b));
        internal static Bitmap _03a => Load(nameof(_03a));
        internal static Bitmap _03b => Load(nameof(_03b));
        internal static Bitmap _04a => Load(nameof(_04a));
        internal static Bitmap _04b => Load(nameof(_04b));
        internal static Bitmap _05a => Load(nameof(_05a));
        internal static Bitmap _05b => Load(nameof(_05b));
        internal static Bitmap _06a => Load(nameof(_06a));
        internal static Bitmap _06b => Load(nameof(_06b));
        internal static Bitmap _09a => Load(nameof(_09a));
        internal static Bitmap _09b => Load(nameof(_09b));
        internal static Bitmap _10a => Load(nameof(_10a));
        internal static Bitmap _10b => Load(nameof(_10b));
        internal static Bitmap _11a => Load(nameof(_11a));
        internal static Bitmap _11b => Load(nameof(_11b));
        internal static Bitmap _12a => Load(nameof(_12a));
        internal static Bitmap _12b => Load(nameof(_12b));
        internal static Bitmap _13a => Load(nameof(_13a));
        internal static Bitmap _13b => Load(nameof(_13b));
        internal static Bitmap _18a => Load(nameof(_18a));
        internal static Bitmap _18b => Load(nameof(_18b));
        internal static Bitmap _19a => Load(nameof(_19a));
        internal static Bitmap _19b => Load(nameof(_19b));
        internal static Bitmap _20a => Load(nameof(_20a));
        internal static Bitmap _20b => Load(nameof(_20b));
        internal static Bitmap _21a => Load(nameof(_21a));
        internal static Bitmap _21b => Load(nameof(_21b));
        internal static Bitmap _23a => Load(nameof(_23a));
        internal static Bitmap _23b => Load(nameof(_23b));
        internal static Bitmap Indicator => Load(nameof(Indicator));
        internal static Bitmap IndicatorPressed => Load(nameof(IndicatorPressed));
    }
}
