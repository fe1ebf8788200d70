using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace WhiteboardControl
{
    /// <summary>
    /// Renders an InkCanvas to a PNG-backed BitmapImage, cropped around its strokes.
    /// </summary>
    class CanvasToImageConverter
    {
        private readonly InkCanvas _canvas;
        private readonly Rect _boundingRect;

        public CanvasToImageConverter(InkCanvas whiteboard)
        {
            _canvas = whiteboard;
            // Stroke bounds are taken once in the constructor; strokes added later are not covered
            // by the crop.
            _boundingRect = whiteboard.Strokes.GetBounds();
        }

        /// <summary>
        /// Widens the stroke box so that the crop is at least minsize on each side where possible,
        /// with at least margin around it, clamped to the rendered canvas. Example: strokes 200 wide give
        /// (850-200)/2 = 325 on each side. A narrow but tall drawing also pads its height, because
        /// tooNarrow feeds padBothWays.
        /// </summary>
        private Int32Rect RectWithMargin(int margin=50, int minsize=850)
        {
            Int32Rect r = new Int32Rect((int)_boundingRect.Left, (int)_boundingRect.Top, (int)_boundingRect.Width, (int)_boundingRect.Height);
            bool tooNarrow = r.Width < minsize;
            bool padBothWays = r.Height < minsize || tooNarrow;
            int xmargin = padBothWays ? Math.Max((minsize - r.Width) / 2, margin) : margin;
            int ymargin = padBothWays ? Math.Max((minsize - r.Height) / 2, margin) : margin;
            r.X -= xmargin;
            if (r.X < 0) r.X = 0;
            r.Y -= ymargin;
            if (r.Y < 0) r.Y = 0;
            r.Width += xmargin * 2;
            if (r.X + r.Width > (int)_canvas.RenderSize.Width)
                r.Width = (int)_canvas.RenderSize.Width - r.X;
            r.Height += ymargin * 2;
            if (r.Y + r.Height > (int)_canvas.RenderSize.Height) r.Height = (int)_canvas.RenderSize.Height - r.Y;

            return r;
        }
        public BitmapImage Convert()
        {
            RenderTargetBitmap renderBitmap = RenderCanvas();
            // With no strokes the bounds are empty, so the whole canvas is returned uncropped.
            if (_boundingRect.IsEmpty)
                return SourceToImage(renderBitmap);

            Int32Rect rect = RectWithMargin();
            CroppedBitmap cropped = new CroppedBitmap(renderBitmap, rect);

            return SourceToImage(cropped);
        }
        private BitmapImage SourceToImage(BitmapSource src)
        {
            PngBitmapEncoder encoder = new PngBitmapEncoder();
            MemoryStream memoryStream = new MemoryStream();
            BitmapImage bImg = new BitmapImage();

            encoder.Frames.Add(BitmapFrame.Create(src));
            encoder.Save(memoryStream);

            // The stream must be rewound before BitmapImage reads it, or it decodes nothing.
            memoryStream.Position = 0;
            bImg.BeginInit();
            bImg.StreamSource = memoryStream;
            bImg.EndInit();

            return bImg;

        }
        private RenderTargetBitmap RenderCanvas()
        {
            var c = _canvas;
            var bitmap = new RenderTargetBitmap(
                (int)c.RenderSize.Width, (int)c.RenderSize.Height, 96, 96, PixelFormats.Pbgra32);
            // The canvas is measured and arranged at its current size just before rendering, so
            // the bitmap reflects its current layout.
            c.Measure(c.RenderSize);
            c.Arrange(new Rect(c.RenderSize));
            bitmap.Render(c);
            return bitmap;
        }
    }
}
