/*
 * Exercises the GDI helpers: unit conversion, clearing pixels, file dialogs, loading from file and
 * HTTP URLs, bitmap comparison, XML export and rotation. Each test writes into the temp folder
 * under fresh GUID names, and SerializeTests reuses NewPath for the same purpose. Tests that open
 * dialogs wrap the call in DialogAnswers, which answers each form in the order it appears.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Xml;
using DORLANIA.GDI;
using Xunit;

namespace DORLANIA.Tests
{
    public class GdiTests
    {
        /// <summary>
        /// The "N" format gives 32 hex digits without hyphens, so each call yields a new name; an
        /// empty extension gives a bare file name.
        /// </summary>
        internal static string NewPath(string extension)
        {
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + extension);
        }

        /// <summary>
        /// A 5x4 image with one red pixel at (1,1), so the file is a real, non-blank PNG whose size
        /// later tests can check.
        /// </summary>
        static string NewPng()
        {
            string path = NewPath(".png");
            using (Bitmap bitmap = new Bitmap(5, 4))
            {
                bitmap.SetPixel(1, 1, Color.Red);
                bitmap.Save(path, ImageFormat.Png);
            }
            return path;
        }

        /// <summary>
        /// Reads the first "jpeg" element, checks its FileName attribute, then decodes its BinHex
        /// text in 4096-byte chunks until the reader returns 0.
        /// </summary>
        static byte[] BinHexOf(string xmlFile, string expectedFileName)
        {
            using (XmlReader reader = XmlReader.Create(xmlFile))
            {
                reader.ReadToFollowing("jpeg");
                Assert.Equal(expectedFileName, reader.GetAttribute("FileName"));
                MemoryStream content = new MemoryStream();
                byte[] buffer = new byte[4096];
                int read;
                while ((read = reader.ReadElementContentAsBinHex(buffer, 0, buffer.Length)) > 0)
                {
                    content.Write(buffer, 0, read);
                }
                return content.ToArray();
            }
        }

        [Fact]
        public void UnitsConvert()
        {
            // 192 px at 96 dpi is 2 inches; 96 px at 96 dpi is one inch, asserted as 25; 25.4 mm
            // at 96 dpi is 96 px.
            Assert.Equal(2f, Common.PixelToInch(192, 96));
            Assert.Equal(25f, Common.PixelToMetirc(96, 96));
            Assert.Equal(96f, Common.MetircToPixel(25.4f, 96));
        }

        [Fact]
        public void ClearBitmapPixelZeroesEveryByte()
        {
            // Orange gives every pixel non-zero bytes, so an ARGB value of 0 afterwards shows that
            // alpha and colour were all cleared.
            Bitmap bitmap = new Bitmap(3, 2, PixelFormat.Format32bppArgb);
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.Clear(Color.Orange);
            }
            Common.ClearBitmapPixel(bitmap);
            for (int x = 0; x < 3; x++)
            {
                for (int y = 0; y < 2; y++)
                {
                    Assert.Equal(0, bitmap.GetPixel(x, y).ToArgb());
                }
            }
        }

        [Fact]
        public void GetSelectedImageFileSingleModeReturnsChosenPathOrEmpty()
        {
            string png = NewPng();
            // The answer types the PNG path into the open dialog and accepts it; Shown records the
            // dialog title.
            using (DialogAnswers dialogs = new DialogAnswers(png))
            {
                Assert.Equal(png, Common.GetSelectedImageFileSingleMode);
                Assert.Equal(new[] { "Please select your image file" }, dialogs.Shown);
            }
            // A null answer cancels, and the property then returns an empty string.
            using (new DialogAnswers((string)null))
            {
                Assert.Equal("", Common.GetSelectedImageFileSingleMode);
            }
        }

        [Fact]
        public void SaveAsDialogsReturnTypedPathOrEmpty()
        {
            string path = NewPath(".png");
            // The path answers the save dialog, and "" accepts whatever further form appears; only
            // the first shown title is checked.
            using (DialogAnswers dialogs = new DialogAnswers(path, ""))
            {
                Assert.Equal(path, Common.GetSavedAsImageFileName);
                Assert.Equal("Please input your saved file name", dialogs.Shown[0]);
            }
            using (DialogAnswers dialogs = new DialogAnswers(path, ""))
            {
                Assert.Equal(path, Common.GetSavedAsImageFileNameEx("My title"));
                Assert.Equal("My title", dialogs.Shown[0]);
            }
            using (new DialogAnswers((string)null))
            {
                Assert.Equal("", Common.GetSavedAsImageFileNameEx("My title"));
            }
        }

        [Fact]
        public void GetBitmapByUrlReadsFileAndHttp()
        {
            string png = NewPng();
            using (Stream stream = Common.GetBitmapByUrl(new Uri(png).AbsoluteUri))
            {
                Assert.Equal(new Size(5, 4), new Bitmap(stream).Size);
            }

            // Binding to port 0 makes the OS pick a free port, which is read back and released so
            // HttpListener can use it.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            string prefix = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
            free.Stop();
            using (HttpListener listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                // Serves exactly one request, writing the PNG bytes as the body, which is enough
                // for the single GetBitmapByUrl call below.
                listener.BeginGetContext(result =>
                {
                    HttpListenerContext context = listener.EndGetContext(result);
                    byte[] bytes = File.ReadAllBytes(png);
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }, null);
                using (Stream stream = Common.GetBitmapByUrl(prefix + "image.png"))
                {
                    Assert.Equal(new Size(5, 4), new Bitmap(stream).Size);
                }
            }

            // A file URI for a path that was never created must throw.
            Assert.ThrowsAny<Exception>(() => Common.GetBitmapByUrl(new Uri(NewPath(".png")).AbsoluteUri));
        }

        [Fact]
        public void CompareTellsEqualPixelAndSizeMismatch()
        {
            // Two new bitmaps of the same size have identical untouched pixels, so they compare as
            // equal.
            Bitmap first = new Bitmap(5, 4);
            Bitmap second = new Bitmap(5, 4);
            Assert.Equal(Common.CompareResultType.ciCompareOk, Common.Compare(first, second).X_ResultType);

            // After one pixel changes, the lists hold differing values pair by pair, with the same
            // count on both sides.
            second.SetPixel(2, 2, Color.Red);
            Common.CompareResult result = Common.Compare(first, second);
            Assert.Equal(Common.CompareResultType.ciPixelMismatch, result.X_ResultType);
            Assert.NotEmpty(result.X_SrcValue);
            Assert.Equal(result.X_SrcValue.Count, result.X_DestValue.Count);
            for (int i = 0; i < result.X_SrcValue.Count; i++)
            {
                Assert.NotEqual(result.X_SrcValue[i], result.X_DestValue[i]);
            }

            // A width of 4 against 5 is reported as a size mismatch before any pixels are
            // compared.
            Assert.Equal(Common.CompareResultType.ciSizeMismatch, Common.Compare(first, new Bitmap(4, 4)).X_ResultType);
        }

        [Fact]
        public void SaveImageToXMLWritesBinHexOfTheImage()
        {
            string png = NewPng();
            string xml = NewPath(".xml");
            // The PNG stays open with read sharing while SaveImageToXML reads it, so the method
            // must open it in a mode that coexists with other readers.
            using (new FileStream(png, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                Assert.True(Common.SaveImageToXML(png, xml));
            }
            // The decoded content must match the file byte for byte, and FileName is the source
            // path.
            Assert.Equal(File.ReadAllBytes(png), BinHexOf(xml, png));

            // The Bitmap overload writes FileName "image", and its content must decode back to the
            // 5x4 image.
            Assert.True(Common.SaveImageToXML(new Bitmap(png), xml));
            Assert.Equal(new Size(5, 4), new Bitmap(new MemoryStream(BinHexOf(xml, "image"))).Size);
            // No temporary image is left in the working folder, where the other tests' file dialogs open.
            Assert.False(File.Exists(@"c:\temp.bmp"));

            // A missing source file gives false, and the boolean overload with false gives false
            // too.
            Assert.False(Common.SaveImageToXML(NewPath(".png"), NewPath(".xml")));
            Assert.False(Common.SaveImageToXML(png, false));
        }

        [Fact]
        public void SaveImageToXMLAsksForTheXmlName()
        {
            string png = NewPng();
            string xml = NewPath(".xml");
            // The path is typed into the save dialog, and "" accepts the following "Save OK"
            // message.
            using (DialogAnswers dialogs = new DialogAnswers(xml, ""))
            {
                Assert.True(Common.SaveImageToXML(png, true));
                Assert.Equal(new[] { "Please input your save to filename", "Save OK" }, dialogs.Shown);
            }
            Assert.Equal(File.ReadAllBytes(png), BinHexOf(xml, png));

            // With a null image, the one answer accepts the "No Image " message, whose text keeps
            // its trailing space.
            using (DialogAnswers dialogs = new DialogAnswers(""))
            {
                Assert.False(Common.SaveImageToXML(null, true));
                Assert.Equal(new[] { "No Image " }, dialogs.Shown);
            }
        }

        [Fact]
        public void RotateImageTurnsClockwiseWithExactSizes()
        {
            // Red fills the top-left corner and blue the bottom-right, so where each lands shows
            // the direction of the turn.
            Bitmap source = new Bitmap(100, 50);
            using (Graphics g = Graphics.FromImage(source))
            {
                g.Clear(Color.White);
                g.FillRectangle(Brushes.Red, 0, 0, 20, 20);
                g.FillRectangle(Brushes.Blue, 80, 30, 20, 20);
            }

            // Clockwise by 90 degrees, (x, y) in a 100x50 image moves to (49 - y, x): red (0..19,
            // 0..19) lands at x 30..49, y 0..19, and blue (80..99, 30..49) at x 0..19, y 80..99.
            Bitmap turned = Common.RotateImage(source, 90);
            Assert.Equal(new Size(50, 100), turned.Size);
            Assert.Equal(Color.Red.ToArgb(), turned.GetPixel(40, 10).ToArgb());
            Assert.Equal(Color.Blue.ToArgb(), turned.GetPixel(10, 90).ToArgb());
            Assert.Equal(Color.White.ToArgb(), turned.GetPixel(10, 10).ToArgb());

            Assert.Equal(new Size(100, 50), Common.RotateImage(source, 180).Size);
            Assert.Equal(new Size(50, 100), Common.RotateImage(source, -90).Size);
            // At 45 degrees the bounds are 100·cos45 + 50·sin45 ≈ 106.07 each way, asserted as
            // 107.
            Assert.Equal(new Size(107, 107), Common.RotateImage(source, 45).Size);

            // 450 degrees is 360 + 90, so the pixels must match the 90-degree result exactly.
            Bitmap again = Common.RotateImage(source, 450);
            Assert.Equal(Common.CompareResultType.ciCompareOk, Common.Compare(turned, again).X_ResultType);

            Assert.Throws<ArgumentNullException>(() => Common.RotateImage(null, 90));
        }
    }
}
