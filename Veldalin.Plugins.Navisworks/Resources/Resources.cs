using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Veldalin.Plugins.Resources
{
    /// <summary>The plug-in's configuration per environment: JSON files embedded from Resources\Configuration.</summary>
    internal static class Configuration
    {
        public static string Development => Read("Development");
        public static string Production => Read("Production");
        public static string Staging => Read("Staging");

        private static string Read(string name)
        {
            using var stream = typeof(Configuration).Assembly.GetManifestResourceStream($"Veldalin.Plugins.Resources.Configuration.{name}.json");
            using var reader = new StreamReader(stream);
            return reader.ReadToEnd();
        }
    }

    /// <summary>Ribbon and status icons by key. The art is not in the repository: every key gives the same blank placeholder.</summary>
    internal static class VectorIcons
    {
        private static readonly Dictionary<string, ImageSource> Cache = new();

        public static ImageSource GetIcon(string key)
        {
            if (!Cache.TryGetValue(key, out var icon))
            {
                var drawing = new GeometryDrawing(System.Windows.Media.Brushes.Transparent, null, new RectangleGeometry(new System.Windows.Rect(0, 0, 32, 32)));
                icon = new DrawingImage(drawing);
                icon.Freeze();
                Cache[key] = icon;
            }
            return icon;
        }
    }

    /// <summary>Windows icons by file name; a blank placeholder stands in for the missing art.</summary>
    internal static class Icons
    {
        public static Icon GetIcon(string name)
        {
            using var bitmap = new Bitmap(16, 16);
            return Icon.FromHandle(bitmap.GetHicon());
        }

        /// <summary>Path of the icon file installed beside the plug-in assembly (the art is not in the repository).</summary>
        public static string GetIconPath(string name) => Path.Combine(Path.GetDirectoryName(typeof(Icons).Assembly.Location), name);
    }

    /// <summary>Pack URIs of images compiled into the plug-in (Resources\Images).</summary>
    internal static class Images
    {
        public static string FindImage(string name) => $"pack://application:,,,/{typeof(Images).Assembly.GetName().Name};component/Resources/Images/{name}";
    }

    internal static class IconExtensions
    {
        public static ImageSource ToImageSource(this Icon icon) =>
            System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(icon.Handle, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
    }
}
