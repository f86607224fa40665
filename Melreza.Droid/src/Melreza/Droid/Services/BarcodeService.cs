/*
 * Renders text as a QR code bitmap with ZXing and returns it as an in-memory PNG stream.
 */
using Android.Graphics;
using Melreza.Core.Service;
using System.IO;
using ZXing;
using ZXing.Common;
using ZXing.Mobile;



namespace Melreza.Droid.Services
{
    class BarcodeService : IBarcodeService
    {
        public Stream ConvertImageStream(string text, int width = 720, int height = 720)
        {
            // Width and height default to 720 pixels and are passed straight to the encoder,
            // together with a margin of 10.
            BarcodeWriter writer = new BarcodeWriter
            {
                Format = BarcodeFormat.QR_CODE,
                Options = new EncodingOptions
                {
                    Width = width,
                    Height = height,
                    Margin = 10
                },
                Renderer = new BitmapRenderer()
            };

            var image = writer.Write(text);

            // Convert Bitmap as MemoryStream
             MemoryStream stream = new MemoryStream();
             image.Compress(Bitmap.CompressFormat.Png, 100, stream);
             // Rewinds after Compress has written, so the caller reads the PNG from its first byte
             // instead of getting an empty read; the caller owns the stream.
             stream.Position = 0;
             return stream;

        }
    }
}
