/*
 * Gives typed access to four bitmaps embedded under the manifest name
 * pribeDor.Properties.Resources, through one lazily created ResourceManager.
 */
namespace pribeDor.Properties
{
    using System.Drawing;
    using System.Resources;

    /// <summary>
    /// The images of Resources.resx.
    /// </summary>
    internal static class Resources
    {
        static ResourceManager _ResourceManager;

        internal static ResourceManager ResourceManager
        {
            get
            {
                // Created on first use and reused for every later lookup.
                if (_ResourceManager == null)
                    _ResourceManager = new ResourceManager("pribeDor.Properties.Resources", typeof(Resources).Assembly);
                return _ResourceManager;
            }
        }

        /// <summary>
        /// GetObject returns null for a missing name, and the cast throws if the stored object is
        /// not a Bitmap.
        /// </summary>
        internal static Bitmap Failed { get { return (Bitmap)ResourceManager.GetObject("Failed"); } }

        internal static Bitmap Passed { get { return (Bitmap)ResourceManager.GetObject("Passed"); } }

        internal static Bitmap help { get { return (Bitmap)ResourceManager.GetObject("help"); } }

        internal static Bitmap ajax_loader { get { return (Bitmap)ResourceManager.GetObject("ajax_loader"); } }
    }
}
