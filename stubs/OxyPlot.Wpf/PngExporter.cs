// Stand-in for OxyPlot.Wpf, which is not served here: writes a blank PNG of Width by Height in
// place of the rendered plot, so the report's image files exist.
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace OxyPlot.Wpf
{
    public class PngExporter
    {
        public PngExporter()
        {
            Width = 700;
            Height = 400;
        }

        public int Width { get; set; }

        public int Height { get; set; }

        public void Export(IPlotModel model, Stream stream)
        {
            var stride = Width * 4;
            var pixels = new byte[stride * Height];
            for (int i = 0; i < pixels.Length; i++)
                pixels[i] = 255;
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(BitmapSource.Create(Width, Height, 96, 96, PixelFormats.Bgra32, null, pixels, stride)));
            encoder.Save(stream);
        }
    }
}
