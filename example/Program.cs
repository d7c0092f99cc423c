/*
 * Takes an image path and an angle in degrees from the command line and rotates the image. The
 * rotated image is saved as a PNG next to the source and compared with the source, and the
 * comparison result is printed. After both bitmaps are disposed, the source file on disk (not the
 * rotated image) is written out as XML, and the true or false result is printed.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using DORLANIA.GDI;

namespace DORLANIA.Example
{
    /// <summary>
    /// Rotates an image, compares the result with the source and saves the source as XML.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            float angle;
            // Both arguments are required, and the angle is parsed with the current culture's
            // number format; a missing or unparsable angle prints usage and exits with 1.
            if (args.Length < 2 || !float.TryParse(args[1], out angle))
            {
                Console.WriteLine("usage: mono Example.exe <image file> <angle in degrees>");
                return 1;
            }

            string source = Path.GetFullPath(args[0]);
            // For C:\pics\cat.jpg the rotated file is C:\pics\cat-rotated.png, in the same folder
            // whatever the source extension was.
            string rotatedName = Path.Combine(Path.GetDirectoryName(source),
                Path.GetFileNameWithoutExtension(source) + "-rotated.png");
            using (Bitmap image = new Bitmap(source))
            using (Bitmap rotated = Common.RotateImage(image, angle))
            {
                rotated.Save(rotatedName, ImageFormat.Png);
                Console.WriteLine("RotateImage: " + rotatedName + " (" + rotated.Width + "x" + rotated.Height + ")");

                // The rotated image usually has different dimensions (50x100 from 100x50 at 90
                // degrees), so the result can be a size mismatch rather than a pixel comparison.
                Common.CompareResult result = Common.Compare(image, rotated);
                Console.WriteLine("Compare: " + result.X_ResultType);
            }

            // C:\pics\cat.jpg gives C:\pics\cat.xml.
            string xmlName = Path.ChangeExtension(source, ".xml");
            Console.WriteLine("SaveImageToXML: " + Common.SaveImageToXML(source, xmlName) + " (" + xmlName + ")");
            return 0;
        }
    }
}
