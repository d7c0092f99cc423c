/*
 * Static helpers for image work in Windows Forms: converting between pixels, inches and
 * millimetres, zeroing bitmap memory, showing open and save dialogs, fetching a web stream,
 * comparing two bitmaps by hashing, writing an image file's bytes into XML as BinHex, rotating an
 * image onto an enlarged canvas and wrapping a native DIB as a Bitmap. The methods share no state,
 * and each call stands alone. The dialog and XML helpers report their outcome through empty
 * strings, booleans or message boxes, while the web helper passes exceptions on to its caller.
 * CompareResult is filled only by Compare, and RotateImage and BitmapFromDIB hand back new Bitmaps
 * for the caller to dispose.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;

using System.Xml;
using System.Xml.Serialization;
using System.IO;

using System.Security.Cryptography;

using System.Net;
using System.Diagnostics;

using System.Reflection;

using DORLANIA.GDIPlus;

namespace DORLANIA.GDI
{
    /// <summary>
    /// 常见功能的封装，调用简单，易于理解。 
    /// 不要自作聪明把它简写成复合函数（感觉会快，其实实际上不快）；对函数最简单的分解，是结构化程序设计思想
    /// </summary>
    public static class Common
    {
        /// <summary>
        /// 比较结果消息
        /// </summary>
        public enum CompareResultType
        {
            /// <summary>
            /// 构造函数中，对无效结果进行初始化.
            /// </summary>
            InvalidResult = 0,

            /// <summary>
            /// 比较结果: 两个图片是相等的。
            /// </summary>
            ciCompareOk = 1,

            /// <summary>
            /// 比较结果: 两个图片的像素不相等。
            /// </summary>
            ciPixelMismatch = 2,

            /// <summary>
            /// 比较结果: 两个图片的尺寸不相等。
            /// </summary>
            ciSizeMismatch = 3
        }

        /// <summary>
        /// 用于比较结果的保存.
        /// </summary>
        public class CompareResult
        {
            /// <summary>
            /// 图片的比较结果
            /// </summary>
            public CompareResultType X_ResultType
            {
                set { _resultType = value; }
                get { return _resultType; }
            }

            /// <summary>
            /// 源图片的字符型
            /// </summary>
            public List<string> X_SrcValue
            {
                set { _srcValue = value; }
                get { return _srcValue; }
            }

            /// <summary>
            /// 目的图片的字符型
            /// </summary>
            public List<string> X_DestValue
            {
                set { _destValue = value; }
                get { return _destValue; }
            }


            /// <summary>
            /// Starts as InvalidResult so that a result Compare never set can be told apart from a
            /// real outcome; both lists start empty rather than null, so callers can read Count
            /// directly.
            /// </summary>
            private CompareResultType _resultType = CompareResultType.InvalidResult;
            private List<string> _srcValue = new List<string>();
            private List<string> _destValue = new List<string>();

        }

        /// <summary> 根据padding像素，和dpi参数 </summary>
        public static float PixelToInch(float pixel, float dpi)
        {
            // Example: 300 px at 96 dpi gives 3.125 in. Because this is float division, a dpi of
            // zero yields Infinity or NaN instead of throwing.
            return pixel / dpi;
        }

        /// <summary> 1英寸=25.4毫米 </summary>
        public static float PixelToMetirc(float pixel, float dpi)
        {
            // Goes through inches and 25.4 mm per inch, then the int cast truncates toward zero
            // before the value widens back to float: 100 px at 96 dpi is 26.458 mm and comes back
            // as 26.
            return (int)(pixel * 25.4f / dpi);
        }

        /// <summary> 1英寸=25.4毫米 </summary>
        public static float MetircToPixel(float metric, float dpi)
        {
            // The inverse of the millimetre conversion, but nothing is truncated here: 25.4 mm at
            // 96 dpi gives exactly 96 px, while 10 mm at 300 dpi gives about 118.11 px, which the
            // caller has to round.
            return dpi * metric / 25.4f;
        }

        /// <summary>
        /// Sets every byte of pixel memory to zero in the bitmap's own format; for 32bpp ARGB that
        /// is transparent black, for 24bpp RGB it is opaque black, and for indexed formats it is
        /// palette entry 0.
        /// </summary>
        public static void ClearBitmapPixel(Bitmap bitmap)
        {
            int width = bitmap.Width;
            int height = bitmap.Height;
            // Locks the whole image in its native format so that no conversion takes place; the
            // bitmap cannot be used normally again until UnlockBits runs at the end.
            BitmapData bmData = bitmap.LockBits(new Rectangle(0, 0, width, height),
                ImageLockMode.ReadWrite, bitmap.PixelFormat);

            IntPtr ptr = bmData.Scan0;
            // Each row is padded to Stride bytes, so the buffer covers the padding as well: a
            // 10-pixel 24bpp row holds 30 colour bytes but has a stride of 32, so three rows span
            // 96 bytes.
            int bytes = Math.Abs(bmData.Stride) * height;
            byte[] rgbVal = new byte[bytes];
            Marshal.Copy(ptr, rgbVal, 0, bytes);
            for (int i = 0; i < rgbVal.Length; i++)
            {
                rgbVal[i] = 0;
            }
            // The array is a detached copy, so only writing it back over Scan0 actually changes
            // the bitmap.
            Marshal.Copy(rgbVal, 0, ptr, bytes);
            bitmap.UnlockBits(bmData);
        }

        #region  输入输出文件名选择框相关

        /// <summary> 普通文件对话框选择类似图片 </summary>
        public static string GetSelectedImageFileSingleMode
        {
            // Each read of this property opens a modal dialog, so it belongs on an STA UI thread
            // and not in loops or debugger watches; it returns the chosen path, or an empty string
            // on cancel.
            get 
            {
                using (OpenFileDialog ofd = new OpenFileDialog())
                {
                    ofd.CheckFileExists = true;
                    ofd.Title = "Please select your image file";
                    // Filter entries come in description|pattern pairs. With the default
                    // FilterIndex of 1, the dialog first shows only .jpg files, and the tiff entry
                    // accepts both .tif and .tiff.
                    ofd.Filter = "jpg(*.jpg)|*.jpg|bitmap(*.bmp)|*.bmp|tiff(*.tif)|*.tif;*.tiff|png(*.png)|*.png|gif(*.gif)|*.gif|ico(*.ico)|*.ico|All Files(*.*)|*.*";
                    // Browsing starts in the application's base directory.
                    ofd.InitialDirectory = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
                    if (ofd.ShowDialog() == DialogResult.OK)
                    {
                        return ofd.FileName;
                    }
                    return "";
                }
            }

        }

        /// <summary> 普通文件对话框：扩展存储类型 </summary>
        /// <param name="title">标题设置</param> 
        public static string GetSavedAsImageFileNameEx(string title)
        {
            // Uses the same settings as the GetSavedAsImageFileName property, except that the
            // caller supplies the title; returns an empty string if the user cancels.
            using (SaveFileDialog sfd = new SaveFileDialog())
            {
                sfd.AddExtension = true;
                sfd.CheckPathExists = true;
                // CreatePrompt asks before a new name is accepted and OverwritePrompt before an
                // existing one is reused, so the user confirms in both cases; RestoreDirectory
                // puts the process's current directory back after the dialog closes.
                sfd.CreatePrompt = true;
                sfd.OverwritePrompt = true;
                sfd.RestoreDirectory = true;
                sfd.Title = title;
                // All Files comes first and is therefore the initial filter; unlike the open
                // dialog, the tiff entry here matches only *.tiff.
                sfd.Filter = "All Files(*.*)|*.*|bitmap(*.bmp)|*.bmp|jpg(*.jpg)|*.jpg|tiff(*.tif)|*.tiff|png(*.png)|*.png|gif(*.gif)|*.gif|ico(*.ico)|*.ico";
                if (sfd.ShowDialog() == DialogResult.OK)
                {
                    return sfd.FileName;
                }
                return "";
            }
        }


        /// <summary> 图片另存为 </summary> 
        public static string GetSavedAsImageFileName
        {
            get
            {
                // Each read shows a modal dialog. The body matches GetSavedAsImageFileNameEx apart
                // from the fixed title, so a settings change must be made in both places to keep
                // them alike.
                using (SaveFileDialog sfd = new SaveFileDialog())
                {
                    sfd.AddExtension = true;
                    sfd.CheckPathExists = true;
                    sfd.CreatePrompt = true;
                    sfd.OverwritePrompt = true;
                    sfd.RestoreDirectory = true;
                    sfd.Title = "Please input your saved file name";
                    sfd.Filter = "All Files(*.*)|*.*|bitmap(*.bmp)|*.bmp|jpg(*.jpg)|*.jpg|tiff(*.tif)|*.tiff|png(*.png)|*.png|gif(*.gif)|*.gif|ico(*.ico)|*.ico";
                    if (sfd.ShowDialog() == DialogResult.OK)
                    {
                        return sfd.FileName;
                    }
                    return "";
                }
            }
        }
        #endregion

        #region 从网络获得图片数据流
        /// <summary> 从网络地址返回流文件 </summary>
        /// <returns>返回图片流</returns>
        public static Stream GetBitmapByUrl(object url)
        {
            //异常处理规则：在这里捕获到的异常，是我实在无法摆平的。具体应该怎么做，应该等待调用者决定
            try
            {
                // The argument is cast with as, so anything other than a string reaches
                // WebRequest.Create as null and throws ArgumentNullException. Otherwise the URI
                // scheme, such as http or file, decides the request type.
                WebRequest webRequest = WebRequest.Create(url as string);
                // Blocks until the server answers; failures such as an HTTP error status throw
                // WebException, which the catch below passes on to the caller.
                WebResponse webResponse = webRequest.GetResponse();
                Stream ioStream = webResponse.GetResponseStream();
                // When no stream comes back, the user sees a message box and null is returned, so
                // callers must handle both a null result and exceptions.
                if (ioStream == null) // 万一说，万一道没有的话
                {
                    MessageBox.Show("No Such File");
                    return null;
                }
                // The caller owns the returned stream and must close it after reading.
                return ioStream;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion

        /// <summary> 两个图片进行对比 </summary>
        /// <param name="bmp1">源图片</param>
        /// <param name="bmp2">目标图片</param>
        public static Common.CompareResult Compare(Bitmap bmp1, Bitmap bmp2)
        {
            // The result starts as ciCompareOk and can only be downgraded: a size difference skips
            // hashing entirely, and otherwise any hash difference sets ciPixelMismatch.
            Common.CompareResult crComparisonResult = new Common.CompareResult();

            crComparisonResult.X_ResultType = Common.CompareResultType.ciCompareOk;

            if (bmp1.Size != bmp2.Size)
            {
                crComparisonResult.X_ResultType = Common.CompareResultType.ciSizeMismatch;
            }
            else
            {
                ImageConverter converter = new ImageConverter();
                // ImageConverter turns each bitmap into its encoded byte form, so the comparison
                // below works on those bytes and not on individual pixel values.
                byte[] imageData1 = (byte[])converter.ConvertTo(bmp1, typeof(byte[]));

                byte[] imageData2 = (byte[])converter.ConvertTo(bmp2, typeof(byte[]));

                SHA256Managed sha = new SHA256Managed();

                // SHA-256 returns 32 bytes for any input, so both arrays are 32 long and the two
                // loop bounds agree.
                byte[] shaData1 = sha.ComputeHash(imageData1);
                byte[] shaData2 = sha.ComputeHash(imageData2);

                // Every differing position is recorded, not just the first. If the hashes differ
                // at 30 of the 32 positions, each list gets 30 decimal strings of hash bytes,
                // paired by index, such as 17 against 204.
                for (int i = 0; i < shaData1.Length && i < shaData2.Length; i++)
                {
                    if (shaData1[i] != shaData2[i])
                    {
                        crComparisonResult.X_ResultType = CompareResultType.ciPixelMismatch;
                        crComparisonResult.X_SrcValue.Add(shaData1[i].ToString());
                        crComparisonResult.X_DestValue.Add(shaData2[i].ToString());
                    }
                }
            }

            return crComparisonResult;
        }

        #region image to xml
        /// <summary>
        /// 存储图片为xml文件格式 
        /// </summary> 
        public static bool SaveImageToXML(string imageName, bool InnerUse)
        {
            // Returns false straight away unless InnerUse is true, before the name is checked or
            // any dialog appears.
            if (!InnerUse)
            {
                return false;
            }

            XmlTextWriter tw = null;
            if (imageName == null)
            {
                MessageBox.Show("No Image ");
                return false;

            }

            // FileInfo does not touch the disk here. A missing file only shows up when Length is
            // read inside the try, which turns it into a false return.
            FileInfo fi = new FileInfo(imageName);

            using (SaveFileDialog saveDlg = new SaveFileDialog())
            {
                saveDlg.Filter = "xml file(*.xml)|*.xml|all file(*.*)|*.*";
                saveDlg.RestoreDirectory = true;
                saveDlg.ValidateNames = true;
                saveDlg.Title = "Please input your save to filename";
                saveDlg.ShowHelp = true;
                try
                {
                    if (DialogResult.OK == saveDlg.ShowDialog())
                    {
                        // A null encoding makes XmlTextWriter write UTF-8 without an encoding
                        // attribute, and WriteStartDocument(true) marks the document standalone.
                        tw = new XmlTextWriter(saveDlg.FileName, null);
                        tw.WriteStartDocument(true);
                        tw.WriteComment("Contains a BinHex JPEG image");

                        // The element is named jpeg and the comment says JPEG whatever the file's
                        // real format is; the file is copied byte for byte.
                        tw.WriteStartElement("jpeg");
                        tw.WriteAttributeString("FileName", imageName);
                        int length = (int)fi.Length;
                        FileStream fs = new FileStream(imageName, FileMode.Open, FileAccess.Read);
                        BinaryReader br = new BinaryReader(fs);
                        // BinHex writes two hex characters per byte, so a 1,000-byte image becomes
                        // 2,000 characters of element text. Closing the BinaryReader also closes
                        // the FileStream beneath it.
                        byte[] buff = br.ReadBytes(length);
                        br.Close();
                        tw.WriteBinHex(buff, 0, length);
                        tw.WriteEndElement();
                        tw.WriteEndDocument();
                        tw.Close();
                        // Success is reported to the user here as well as through the true return.
                        MessageBox.Show("Save OK");
                    }
                    else
                    {
                        return false;
                    }
                }
                catch (Exception e)
                {
                    Debug.WriteLine(e.Message);
                    // Closing the writer releases the output file, which may already hold a
                    // partial document.
                    if (tw != null) tw.Close();
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 存储图片为xml文件格式 
        /// </summary> 
        public static bool SaveImageToXML(string srcImageName, string destStreamName)
        {
            XmlTextWriter tw = null;
            // FileInfo is built outside the try, so a null or malformed source path throws to the
            // caller, while a missing file fails later at Length inside the try and returns false.
            FileInfo fi = new FileInfo(srcImageName);
            try
            {
                // destStreamName is used as a file path; XmlTextWriter creates that file, or
                // truncates it if it exists.
                tw = new XmlTextWriter(destStreamName, null);
                tw.WriteStartDocument(true);
                tw.WriteComment("Contains a BinHex JPEG image");

                tw.WriteStartElement("jpeg");
                tw.WriteAttributeString("FileName", srcImageName);
                int length = (int)fi.Length;
                FileStream fs = new FileStream(srcImageName, FileMode.Open, FileAccess.Read);
                BinaryReader br = new BinaryReader(fs);
                byte[] buff = br.ReadBytes(length);
                br.Close();
                tw.WriteBinHex(buff, 0, length);
                tw.WriteEndElement();
                tw.WriteEndDocument();
                tw.Close();
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.Message);
                if (tw != null) tw.Close();
                return false;
            }

            return true;
        }

        /// <summary>
        /// 存储图片为xml文件格式 
        /// </summary> 
        public static bool SaveImageToXML(Image image, string destStreamName)
        {
            // A null image returns false before any output file is created.
            if (image == null)
            {
                return false;
            }

            XmlTextWriter tw = null;
            try
            {
                tw = new XmlTextWriter(destStreamName, null);
                tw.WriteStartDocument(true);
                tw.WriteComment("Contains a BinHex JPEG image");

                tw.WriteStartElement("jpeg");
                // An in-memory Image has no source path, so the FileName attribute holds the fixed
                // text image.
                tw.WriteAttributeString("FileName", "image");


                // The image goes through a temporary file to get its encoded bytes: Image.Save
                // chooses the encoder, the bytes are read back, and the temp file is deleted
                // before the XML body is written.
                string srcImageName = Path.GetTempFileName();
                image.Save(srcImageName);

                FileInfo fi = new FileInfo(srcImageName);

                // FileInfo is created after Save, so Length matches the bytes just written.
                FileStream fs = new FileStream(srcImageName, FileMode.Open);
                int length = (int)fi.Length;
                BinaryReader br = new BinaryReader(fs);
                byte[] buff = br.ReadBytes(length);
                br.Close();
                File.Delete(srcImageName);

                tw.WriteBinHex(buff, 0, length);
                tw.WriteEndElement();
                tw.WriteEndDocument();
                tw.Close();
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.Message);
                if (tw != null) tw.Close();
                return false;
            }

            return true;
        }
        #endregion

        #region   开发包没有的  图片旋转角度

        /// <summary>
        /// 图片旋转角度
        /// </summary>
        /// <param name="image">源图片</param>
        /// <param name="angle">旋转的角度</param>
        /// <returns>旋转后的图片</returns>
        public static Bitmap RotateImage(Image image, float angle)
        {
            // The angle is in degrees. The result is a new 32bpp ARGB canvas sized to the rotated
            // bounding box, and the corners the image does not cover stay transparent.
            if (image == null) throw new ArgumentNullException("image");

            double srcWidth = image.Width;
            double srcHeight = image.Height;

            double radian = angle * Math.PI / 180.0;
            // Normalizes the angle into [0, 2π) so the quadrant tests below cover every input: -90
            // degrees becomes 3π/2 and 450 degrees becomes π/2.
            while (radian < 0)
                radian += (2 * Math.PI);
            while (radian >= 2 * Math.PI)
                radian -= (2 * Math.PI);

            double qw, qh, qw2, qh2;
            int width, height;

            // Both branches produce the same box, with width |cos|·W + |sin|·H and height |sin|·W
            // + |cos|·H; they differ only in which products go into qw, qh, qw2 and qh2 for the
            // corner points. Example: 100×50 at 30 degrees gives qw 86.6, qh 50, qw2 43.3 and qh2
            // 25, so the canvas is 112×94.
            if ((radian >= 0 && radian < Math.PI / 2) || (radian >= Math.PI && radian < Math.PI * 3 / 2))
            {
                qw = Math.Abs(Math.Cos(radian)) * srcWidth;
                qh = Math.Abs(Math.Sin(radian)) * srcWidth;

                qw2 = Math.Abs(Math.Cos(radian)) * srcHeight;
                qh2 = Math.Abs(Math.Sin(radian)) * srcHeight;
                // Rounding to 10 decimals before Ceiling keeps floating error from adding a pixel.
                // At 90 degrees the cosine is about 6e-17 rather than 0, and a 100×50 image still
                // gets a 50×100 canvas.
                width = (int)Math.Ceiling(Math.Round(qw + qh2, 10));
                height = (int)Math.Ceiling(Math.Round(qw2 + qh, 10));
            }
            else
            {
                qw = Math.Abs(Math.Sin(radian)) * srcHeight;
                qh = Math.Abs(Math.Cos(radian)) * srcHeight;

                qw2 = Math.Abs(Math.Sin(radian)) * srcWidth;
                qh2 = Math.Abs(Math.Cos(radian)) * srcWidth;
                width = (int)Math.Ceiling(Math.Round(qw + qh2, 10));
                height = (int)Math.Ceiling(Math.Round(qw2 + qh, 10));
            }

            Bitmap bitmap = new Bitmap(width, height);

            using (Graphics graphic = Graphics.FromImage(bitmap))
            {
                Point[] points;
                // The three points mark where the source's upper-left, upper-right and lower-left
                // corners land, as DrawImage expects. For 100×50 at 30 degrees they are (25,0),
                // (112,50) and (0,43), which turns the image clockwise on screen because y grows
                // downward.
                if (radian >= 0 && radian < Math.PI / 2)
                {
                    points = new Point[]{
                        new Point((int)qh2,0),
                        new Point(width,(int)qh), 
                        new Point(0,(int)qw2)
                    };
                }
                else if (radian >= Math.PI / 2 && radian < Math.PI)
                {
                    // Past 90 degrees the upper-left corner sits on the right edge at height qh.
                    // Each later quadrant moves every corner one canvas edge further clockwise:
                    // top, right, bottom, left.
                    points = new Point[]{
                        new Point(width,(int)qh), 
                        new Point((int)qw,height),			
                        new Point((int)qh2,0)
                    };
                }
                else if (radian >= Math.PI && radian < Math.PI * 3 / 2)
                {
                    points = new Point[]{
                        new Point((int)qw,height),
                        new Point(0,(int)qw2),  
                        new Point(width,(int)qh)
                    };
                }
                else
                {
                    points = new Point[]{
                        new Point(0,(int)qw2),
                        new Point((int)qh2,0), 
                        new Point((int)qw,height)
                    };
                }

                // DrawImage infers the fourth corner to complete the parallelogram.
                graphic.DrawImage(image, points);
            }
            return bitmap;
        }
        #endregion

        #region 自定义bitmap from dibsection
        /// <summary>
        /// 通过DIB创建Bitmap，如果失败返回空
        /// </summary>
        /// <param name="pDIB">DIB数据</param>
        /// <param name="pPix">图象数据开始地址</param>
        /// <returns>从DIB创建的Bitmap，可能为空</returns>
        /// <remarks>使用GDI+接口创建BITMAP</remarks>
        public static Bitmap BitmapFromDIB(IntPtr pDIB, IntPtr pPix)
        {
            // Looks up Bitmap's non-public static FromGDIplus before any native call, so if it is
            // missing, no native bitmap is created and null is returned.
            MethodInfo FromGDIplus = typeof(Bitmap).GetMethod("FromGDIplus",
                BindingFlags.Static | BindingFlags.NonPublic);
            if (FromGDIplus == null)
                return null;
            IntPtr pBitmap = IntPtr.Zero;
            // Asks GDI+ for a bitmap built from the BITMAPINFO at pDIB and the pixel bits at pPix;
            // status 0 is the GDI+ Ok value.
            int status = GDI_Plus_Interop.GdipCreateBitmapFromGdiDib(pDIB, pPix, out pBitmap);
            if (status == 0 && pBitmap != IntPtr.Zero)
            {
                // Wraps the native handle in a managed Bitmap.
                return (Bitmap)FromGDIplus.Invoke(null, new object[] { pBitmap });
            }
            else
                return null;
        }
        #endregion
    }

}
