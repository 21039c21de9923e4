/*
 * Reads the embedded default avatar afresh on each access and returns a copy, since a Bitmap built
 * on a stream needs that stream to stay open.
 */
using System.Drawing;
using System.IO;

namespace HMark.Properties
{
    internal static class Resources
    {
        /// <summary>The default avatar.</summary>
        internal static Bitmap HMark_Login
        {
            get
            {
                using (Stream stream = typeof(Resources).Assembly.GetManifestResourceStream("HMark.Properties.HMark_Login.png"))
                using (Bitmap image = new Bitmap(stream))
                    return new Bitmap(image);
            }
        }
    }
}
