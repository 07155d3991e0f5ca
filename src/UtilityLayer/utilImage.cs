/*
 * Static helpers that scale, re-encode and orient System.Drawing images. The thumbnail overloads
 * chain from file paths to a loaded Bitmap, then to a stream, then to the core GetThumbnailImage.
 * That method draws the source into a new Bitmap, which is saved in the source's own format as
 * found by GetImageFormat. ResizeImage is a second scaler that also keeps the source DPI.
 * RotateImage reads the orientation property through GetRotateFlip, turns the bitmap in place, and
 * can then pass it to ResizeImage. Overloads that take a path open and dispose their own Bitmap or
 * FileStream, while overloads that take an Image or Stream leave the caller's objects open.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace JalmeRel.UtilityLayer
{
    public class utilImage
    {
        public utilImage()
        {
        }
        /// <summary>
        /// 判斷圖檔格式
        /// </summary>
        /// <param name="img"></param>
        /// <returns></returns>
        public static ImageFormat GetImageFormat(Image img)
        {
            // RawFormat is compared with each listed format in turn. Any format that matches none
            // of them, Wmf itself included, reaches the final Wmf return.
            if (img.RawFormat.Equals(ImageFormat.Jpeg)) return ImageFormat.Jpeg;
            if (img.RawFormat.Equals(ImageFormat.Bmp)) return ImageFormat.Bmp;
            if (img.RawFormat.Equals(ImageFormat.Png)) return ImageFormat.Png;
            if (img.RawFormat.Equals(ImageFormat.Emf)) return ImageFormat.Emf;
            if (img.RawFormat.Equals(ImageFormat.Exif)) return ImageFormat.Exif;
            if (img.RawFormat.Equals(ImageFormat.Gif)) return ImageFormat.Gif;
            if (img.RawFormat.Equals(ImageFormat.Icon)) return ImageFormat.Icon;
            if (img.RawFormat.Equals(ImageFormat.MemoryBmp)) return ImageFormat.MemoryBmp;
            if (img.RawFormat.Equals(ImageFormat.Tiff)) return ImageFormat.Tiff;
            return ImageFormat.Wmf;
        }

        /// <summary>
        /// 取得縮圖
        /// </summary>
        /// <param name="Source">圖源</param>
        /// <param name="Width">寬度</param>
        /// <param name="Height">高度</param>
        /// <returns></returns>
        public static Image GetThumbnailImage(Image Source, int Width, int Height)
        {
            // A size of zero or less is derived from the other size to keep the aspect ratio,
            // using integer math that truncates. For example, an 800x600 source with Width 0 and
            // Height 300 gives Width 800*300/600 = 400. When both sizes are zero or less, neither
            // is derived and both reach the Bitmap constructor as they are.
            if (Width <= 0 && Height > 0) Width = Source.Width * Height / Source.Height;
            if (Height <= 0 && Width > 0) Height = Source.Height * Width / Source.Width;
            Image img = new Bitmap(Width, Height);

            Graphics g = Graphics.FromImage(img);
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;
            g.SmoothingMode = SmoothingMode.HighQuality;
            g.CompositingQuality = CompositingQuality.HighQuality;
            // The canvas starts transparent, and the whole source rectangle is stretched into the
            // whole target, so a target aspect that differs from the source distorts the image
            // rather than cropping it.
            g.Clear(Color.Transparent);
            g.DrawImage(Source, new Rectangle(0, 0, Width, Height), new Rectangle(0, 0, Source.Width,Source.Height), GraphicsUnit.Pixel);
            g.Dispose();
            return img;
        }

        /// <summary>
        /// 取得縮圖
        /// </summary>
        /// <param name="Source">圖源</param>
        /// <param name="DestStream">目的地串流</param>
        /// <param name="Width">寬度</param>
        /// <param name="Height">高度</param>
        public static void GetThumbnailImage(Image Source, System.IO.Stream DestStream, int Width, int Height)
        {
            // The thumbnail is disposed once it is saved. The encoder is chosen from the source's
            // RawFormat, not the thumbnail's, because a newly made Bitmap reports an in-memory
            // format.
            using (Image Thumbnail = GetThumbnailImage(Source, Width, Height))
            {
                Thumbnail.Save(DestStream, GetImageFormat(Source));
            }
        }

        /// <summary>
        /// 取得縮圖
        /// </summary>
        /// <param name="Source">圖源</param>
        /// <param name="destFileName">目的地路徑</param>
        /// <param name="Width">寬度</param>
        /// <param name="Height">高度</param>
        public static void GetThumbnailImage(Image Source, string destFileName, int Width, int Height)
        {
            // FileMode.Create overwrites any existing file at destFileName.
            using (System.IO.FileStream s = new System.IO.FileStream(destFileName, System.IO.FileMode.Create))
            {
                GetThumbnailImage(Source, s, Width, Height);
            }
        }

        /// <summary>
        /// 取得縮圖
        /// </summary>
        /// <param name="sourceFileName">圖源路徑</param>
        /// <param name="DestStream">目的地路徑</param>
        /// <param name="Width">寬度</param>
        /// <param name="Height">高度</param>
        public static void GetThumbnailImage(string sourceFileName, System.IO.Stream DestStream, int Width, int Height)
        {
            // The source Bitmap is loaded from disk and disposed after the thumbnail is written.
            using (Image Source = new Bitmap(sourceFileName))
            {
                GetThumbnailImage(Source, DestStream, Width, Height);
            }
        }

        /// <summary>
        /// 取得縮圖
        /// </summary>
        /// <param name="sourceFileName">圖源路徑</param>
        /// <param name="destFileName">目的地路徑</param>
        /// <param name="Width">寬度</param>
        /// <param name="Height">高度</param>
        public static void GetThumbnailImage(string sourceFileName, string destFileName, int Width, int Height)
        {
            using (Image Source = new Bitmap(sourceFileName))
            {
                GetThumbnailImage(Source, destFileName, Width, Height);
            }
        }

        /// <summary> 
        /// 调整图片大小 
        /// </summary> 
        /// <param name="image">原始图片</param>
        /// <param name="width"></param> 
        /// <param name="height"></param> 
        /// <returns></returns> 
        public static Bitmap ResizeImage(Image image, int width, int height)
        {
            // The aspect derivation matches GetThumbnailImage: a 1000x500 image with width 200 and
            // height 0 gives height 500*200/1000 = 100.
            if (width <= 0 && height > 0) width = image.Width * height / image.Height;
            if (height <= 0 && width > 0) height = image.Height * width / image.Width;

            Rectangle rect = new Rectangle(0, 0, width, height);
            Bitmap bitmap = new Bitmap(width, height);
            // Copying the source DPI keeps the output's printed-size metadata the same. This step
            // is skipped when the source reports no resolution.
            if (image.HorizontalResolution > 0 && image.VerticalResolution > 0)
                bitmap.SetResolution(image.HorizontalResolution, image.VerticalResolution);

            using (Graphics g = Graphics.FromImage(bitmap))
            {
                // SourceCopy writes pixels instead of blending them with the empty bitmap.
                // TileFlipXY below lets the bicubic filter sample mirrored pixels at the borders,
                // so the edges do not fade into the background.
                g.CompositingMode = CompositingMode.SourceCopy;
                g.CompositingQuality = CompositingQuality.HighQuality;
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.SmoothingMode = SmoothingMode.HighQuality;
                g.PixelOffsetMode = PixelOffsetMode.HighQuality;
                using (ImageAttributes attributes = new ImageAttributes())
                {
                    attributes.SetWrapMode(WrapMode.TileFlipXY);
                    g.DrawImage(image, rect, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, attributes);
                }
            }
            return bitmap;
        }

        /// <summary>
        /// 檢查是否要翻轉
        /// </summary>
        /// <param name="img">圖源檢查</param>
        /// <returns></returns>
        public static RotateFlipType GetRotateFlip(Image img)
        {
            // The result starts as no rotation, and that is what comes back when no matching
            // property is found or reading fails.
            RotateFlipType Type = RotateFlipType.RotateNoneFlipNone;
            try
            {
                foreach (System.Drawing.Imaging.PropertyItem p in img.PropertyItems)
                {
                    // Only these two property ids are read, and if both are present, the later one
                    // in PropertyItems decides. The first two bytes are read as a 16-bit value in
                    // machine byte order. Values other than 1, 3, 6 and 8 leave Type as it was.
                    if (p.Id == 274 || p.Id == 0x5029)
                    {
                        //值為6表示需順時針旋轉90度
                        //值為3表示需順時針旋轉180度
                        //值為8表示需順時針旋轉270度
                        //值為1表示不需旋轉

                        //图片中第0位和第1位存储数值，数值不一样则旋转方式不一样 
                        Int16 Direction = BitConverter.ToInt16(p.Value, 0);
                        switch (Direction)
                        {
                            case 1: Type = RotateFlipType.RotateNoneFlipNone; break;
                            case 3: Type = RotateFlipType.Rotate180FlipNone; break;
                            case 6: Type = RotateFlipType.Rotate90FlipNone; break;
                            case 8: Type = RotateFlipType.Rotate270FlipNone; break;
                        }
                    }
                }
            }
            catch
            {
            }
            return Type;
        }

        /// <summary>
        /// 依圖檔是否有帶翻轉的flag, 要求正確顯示
        /// </summary>
        /// <param name="img"></param>
        /// <returns></returns>
        public static System.Drawing.Bitmap RotateImage(Bitmap img)
        {
            // RotateFlip changes the bitmap passed in, and that same instance is returned. Any
            // exception is swallowed and the bitmap is returned as it stands.
            try
            {
                RotateFlipType Type = GetRotateFlip(img);
                if (Type != RotateFlipType.RotateNoneFlipNone) img.RotateFlip(Type);
            }
            catch
            {
            }
            return img;
        }

        /// <summary>
        /// The image is turned in place before resizing, so a derived width or height follows the
        /// upright dimensions. The result is a new Bitmap, and img itself stays rotated.
        /// </summary>
        public static Image RotateImage(Bitmap img, int Width, int Height)
        {
            RotateImage(img);
                  
            return ResizeImage(img, Width, Height);
        }
    }
}
