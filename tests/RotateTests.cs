using System;
using System.Drawing;
using DORLANIA.GDI;
using Xunit;

namespace DORLANIA.Tests
{
    public class RotateTests
    {
        [Fact]
        public void RotateImageTurnsClockwiseWithExactSizes()
        {
            Bitmap source = new Bitmap(100, 50);
            using (Graphics g = Graphics.FromImage(source))
            {
                g.Clear(Color.White);
                g.FillRectangle(Brushes.Red, 0, 0, 20, 20);
                g.FillRectangle(Brushes.Blue, 80, 30, 20, 20);
            }

            Bitmap turned = Common.RotateImage(source, 90);
            Assert.Equal(new Size(50, 100), turned.Size);
            Assert.Equal(Color.Red.ToArgb(), turned.GetPixel(40, 10).ToArgb());
            Assert.Equal(Color.Blue.ToArgb(), turned.GetPixel(10, 90).ToArgb());
            Assert.Equal(Color.White.ToArgb(), turned.GetPixel(10, 10).ToArgb());

            Assert.Equal(new Size(100, 50), Common.RotateImage(source, 180).Size);
            Assert.Equal(new Size(50, 100), Common.RotateImage(source, -90).Size);
            Assert.Equal(new Size(107, 107), Common.RotateImage(source, 45).Size);

            Bitmap again = Common.RotateImage(source, 450);
            Assert.Equal(Common.CompareResultType.ciCompareOk, Common.Compare(turned, again).X_ResultType);

            Assert.Throws<ArgumentNullException>(() => Common.RotateImage(null, 90));
        }
    }
}
