using System.Drawing;

namespace ToolBarLib.Properties
{
    /// <summary>
    /// The images of Resources.resx (blank placeholders), read by name like the buttons read theirs.
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap texture_icon => CameraToolbar.GetImageByName(nameof(texture_icon));
        internal static Bitmap duplicate_icon => CameraToolbar.GetImageByName(nameof(duplicate_icon));
    }
}
