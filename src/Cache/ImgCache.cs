/*
 * Holds a shared window icon in a public static field, read through the WindowIcon property.
 */
using System.Windows.Media.Imaging;
namespace Common.Cache
{
    public static class ImgCache
    {
        public static BitmapImage windowicon;
        public static BitmapImage WindowIcon
        {
            get
            {
                return windowicon;
            }
        }
    }
}
