/*
 * Renders text as a barcode image stream, 720 by 720 by default.
 */
using System.IO;

namespace Melreza.Core.Service
{
    public interface IBarcodeService
    {
        Stream ConvertImageStream(string text, int width = 720, int height = 720);
    }
}
