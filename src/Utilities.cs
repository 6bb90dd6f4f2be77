using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;

namespace changeScreen_conf
{
    public static class Utilities
    {     
       /// <summary>
        /// The AlphaFormat enumeration specifies format of the alpha
        /// of the source bitmap.
        /// </summary>
        public enum AlphaFormat : byte
        {
            AC_SRC_ALPHA = 0x01 /* BYTE: the source bitmap has an alpha channel */
        }

        public enum BlendFlags : byte
        {
            Zero = 0x00
        }

        /// <summary>
        /// The BlendFunction structure controls blending by specifying the
        /// blending functions for source and destination bitmaps.
        /// </summary>
        public struct BlendFunction
        {

            /// <summary>
            /// The BlendOperation field specifies the source blend operation.
            /// </summary>
            /// <value>
            /// Only AC_SRC_OVER is supported.
            /// </value>
            public byte BlendOp; //Only AC_SRC_OVER is supported Alpha bitmaps don't use a source alpha constant.
            /// <summary>
            /// This must be zero.
            /// </summary>
            public byte BlendFlags;
            /// <summary>
            /// Applies constant alpha to the whole of the source.
            /// </summary>
            public byte SourceConstantAlpha;
            public byte AlphaFormat; // Additional alpha channel info 
        }

        /// <summary>
        /// The BlendOperation enumeration specifies the bitmap blend operation
        /// to perform.
        /// </summary>
        public enum BlendOperation : byte
        {
            /// <summary>
            /// AC_SRC_OVER indicates that the source bitmap is over the destination
            /// bitmap. Since alpha bitmaps do not use a source alpha constant,
            /// the only supported blend operation is AC_SRC_OVER.
            /// </summary>
            AC_SRC_OVER = 0x00
        }

        /// <summary>
        /// Transparency and Opacity should be applied to the entire bitmap.
        /// </summary>
        public enum SourceConstantAlpha : byte
        {
            Transparent = 0x00,
            Opaque = 0xFF
        }
       
        public class PlatformAPIs
        {
            public const int BLACKNESS = 0x00000042;
            public const int NOTSRCERASE = 0x001100A6; // (DSon)
            public const int NOTSRCCOPY = 0x00330008;
            public const int SRCERASE = 0x00440328;
            public const int DSTINVERT = 0x00550009;//Dest = (NOT dest)
            public const int PATINVERT = 0x005A0049;
            public const int SRCINVERT = 0x00660046;
            public const int SRCAND = 0x008800C6;
            public const int MERGEPAINT = 0x00BB0226; // (DSno
            public const int SRCCOPY = 0x00CC0020;
            public const int SRCPAINT = 0x00EE0086;
            public const int PATCOPY = 0x00F00021;
            public const int PATPAINT = 0x00FB0A09; // (DPSnoo)
            public const int WHITENESS = 0x00FF0062;          

            /// <summary>
            /// AlphaBlend provides the same Per-Pixel functionality as TransparentImage.
            /// Through AlphaBlend, the application can also specify a constant alpha value
            /// (or opacity). The source constant alpha (or opacity) and the source alpha
            /// for each pixel pass are the factors in the combiner.
            /// </summary>
            /// <param name="hdcDest">Destination Device Context </param>
            /// <param name="xDest">x-coordinate of upper-left corner of dest. rect.</param>
            /// <param name="yDest">y-coordinate of upper-left corner of dest. rect.</param>
            /// <param name="cxDest">Width of destination rectangle</param>
            /// <param name="cyDest">Height of destination rectangle</param>
            /// <param name="hdcSrc">Source Device Context</param>
            /// <param name="xSrc">Source Left</param>
            /// <param name="ySrc">Source Top</param>
            /// <param name="cxSrc">Source Width</param>
            /// <param name="cySrc">Source Height</param>
            /// <param name="blendFunction">This sets the blend mode.  ONLY
            /// AC_SRC_OVER IS SUPPORTED!  Overly is an operation where one image is placed on top of another.
            /// It works much like layers work in multi-layered image editing software like The Gimp!</param>
            [DllImport("coredll.dll")]
            public static extern int AlphaBlend(IntPtr hdcDest, int xDest, int yDest, int cxDest, int cyDest, IntPtr hdcSrc, int xSrc, int ySrc, int cxSrc, int cySrc, BlendFunction blendFunction);
            [DllImport("coredll.dll")]
            public static extern void BitBlt(IntPtr destHandle, int destX, int destY, int destW, int destH, IntPtr sourceHangle, int sourceX, int sourceY, int iSrcCopy);
            /// <param name="gx">Graphics of destination</param>
            /// <param name="image">Image to draw</param>
            /// <param name="transp">Transparence</param>
            /// <param name="x">x position</param>
            /// <param name="y">y position</param>
            public static void DrawAlpha(Graphics gx, Bitmap image, byte transp, int x, int y)
            {
                // Blends the whole bitmap at (x, y) with one opacity for every pixel; transp 0
                // leaves the destination unchanged and 255 copies the image as is.
                using (Graphics gximg = Graphics.FromImage(image))
                {
                    IntPtr hdc_screen = gx.GetHdc(); // Screen of device
                    IntPtr hdc_objetoADibujar = gximg.GetHdc(); // Object of device to draw

                    BlendFunction blend = new BlendFunction();
                    blend.BlendOp = (byte)BlendOperation.AC_SRC_OVER; //Only AC_SRC_OVER is supported.  Alpha bitmaps don't use a source alpha constant.
                    blend.BlendFlags = (byte)BlendFlags.Zero; // must be zero
                    blend.SourceConstantAlpha = transp; // Applies constant alpha to the whole of the source.
                    // Zero tells AlphaBlend to ignore any per-pixel alpha in the source, so only
                    // SourceConstantAlpha weights the blend.
                    blend.AlphaFormat = 0;


                    // Source and destination sizes are equal, so the image is placed at its own
                    // size and not stretched.
                    AlphaBlend(
                      hdc_screen, x, y, // Destination drawing position (x and y coodinates)
                      image.Width, image.Height, // Window's width and height in destination
                      hdc_objetoADibujar, 0, 0, // Position of window in source device
                      image.Width, image.Height, // Window's width and height in source window
                      blend); // Blend mode
                    // Both device contexts must be released before the Graphics objects are used
                    // or disposed; the bitmap's Graphics is disposed by the using block.
                    gx.ReleaseHdc(hdc_screen);
                    gximg.ReleaseHdc(hdc_objetoADibujar);
                }
            }
            /// <summary>
            /// Draws a graphics surface with constant alpha and disposes it
            /// </summary>
            public static void DrawAlpha(Graphics gx, Graphics gxToDraw, byte transp, int x, int y)
            {
                // The using block disposes gxToDraw once drawing ends, so the caller must not use
                // it again after this call.
                using (gxToDraw)
                {
                    IntPtr hdc_screen = gx.GetHdc(); // Screen of device
                    IntPtr hdc_objetoADibujar = gxToDraw.GetHdc(); // Object of device to draw

                    BlendFunction blend = new BlendFunction();
                    blend.BlendOp = (byte)BlendOperation.AC_SRC_OVER; //Only AC_SRC_OVER is supported.  Alpha bitmaps don't use a source alpha constant.
                    blend.BlendFlags = (byte)BlendFlags.Zero; // must be zero
                    blend.SourceConstantAlpha = transp; // Applies constant alpha to the whole of the source.
                    blend.AlphaFormat = 0;


                    // The blended size comes from gxToDraw.ClipBounds, so a clip set on gxToDraw
                    // limits both the copied area and the drawn area.
                    AlphaBlend(hdc_screen, // Destination drawing position (x and y coodinates)
                      x, y, // Window's width and height in destination
                      (int)gxToDraw.ClipBounds.Width, (int)gxToDraw.ClipBounds.Height, hdc_objetoADibujar, // Position of window in source device
                      0, 0, // Window's width and height in source window
                      (int)gxToDraw.ClipBounds.Width, (int)gxToDraw.ClipBounds.Height, blend); // Blend mode
                                                                                               

                    gx.ReleaseHdc(hdc_screen);
                    gxToDraw.ReleaseHdc(hdc_objetoADibujar);
                }
            }

            /// <summary>
            /// Draws the image opaquely, then blends it again over row 0 with transp1 and over row
            /// 1 with transp2.
            /// </summary>
            public static void DrawAlphaBackground(Graphics gx, Bitmap image, byte transp1, byte transp2, int x, int y)
            {
                using (Graphics gximg = Graphics.FromImage(image))
                {
                    BlendFunction blend = new BlendFunction();
                    blend.BlendOp = (byte)BlendOperation.AC_SRC_OVER; //Only AC_SRC_OVER is supported.  Alpha bitmaps don't use a source alpha constant.
                    blend.BlendFlags = (byte)BlendFlags.Zero; // must be zero
                    blend.SourceConstantAlpha = transp1; // Applies constant alpha to the whole of the source.
                    blend.AlphaFormat = 0;

                    // The image is drawn at the origin, not at (x, y), and two pixels short in
                    // each direction; a 100x40 image covers only 98x38 pixels.
                    gx.DrawImage(image, new Rectangle(0, 0, image.Width - 2, image.Height - 2), // horizon rectangle square
                    new Rectangle(0, 0, image.Width - 2, image.Height - 2), // source rectangle
                    GraphicsUnit.Pixel);
                    // gx can draw only while its device context is not held.
                    IntPtr hdc_screen = gx.GetHdc();
                    IntPtr hdc_objetoADibujar = gximg.GetHdc();
                    // The whole source image is squeezed into a destination one pixel high, so
                    // each of the two rows is a vertical shrink of the full image.
                    AlphaBlend(
                      hdc_screen, x, 0, // Destination drawing position (x and y coords.)
                      image.Width, 1, // Window's width and height in destination
                      hdc_objetoADibujar, 0, 0, // Position of window in source
                      image.Width, image.Height, // Window's width and height in source window
                      blend); // Blend mode
                    // Only the constant alpha changes between the two passes; the other blend
                    // fields are reused.
                    blend.SourceConstantAlpha = transp2;
                    AlphaBlend(
                      hdc_screen, x, 1, // Destination drawing position (x and y coords.)
                      image.Width, 1, // Window's width and height in destination
                      hdc_objetoADibujar, 0, 0, // Position of window in source
                      image.Width, image.Height, // Window's width and height in source window
                      blend); // Blend mode
                    gx.ReleaseHdc(hdc_screen);
                    gximg.ReleaseHdc(hdc_objetoADibujar);
                }
            }

            /// <summary>
            /// The raster operation comes from rasterOperation (for example NOTSRCCOPY to invert or
            /// SRCCOPY to copy); srcX and srcY are not used and the copy always starts at the
            /// top-left corner of the source.
            /// </summary>
            public static void DrawInverse(Graphics dest, int destX, int destY, int destWidth, int destHeight, Bitmap source, int srcX, int srcY, int rasterOperation)
            {
                Bitmap destBmp = new Bitmap(destWidth, destHeight, PixelFormat.Format16bppRgb555);
                Graphics gx = Graphics.FromImage(destBmp);
                Graphics gxSource = Graphics.FromImage(source);
                IntPtr hdc_dest = gx.GetHdc();//Obtengo el puntero para copiar la fuente
                IntPtr hdc_source = gxSource.GetHdc();

                // The source is copied straight into destBmp with no scaling, so a source smaller
                // than destWidth x destHeight leaves the rest of destBmp as it was created.
                BitBlt(hdc_dest, 0, 0, destBmp.Width, destBmp.Height, hdc_source, 0, 0, rasterOperation);
                gxSource.ReleaseHdc(hdc_source);
                // ReleaseHdc writes the copied pixels back into destBmp, so it comes before drawing.
                gx.ReleaseHdc(hdc_dest);
                dest.DrawImage(destBmp, destX, destY);
                gxSource.Dispose();
                gx.Dispose();
                destBmp.Dispose();
            }
            /// <summary>
            /// Inverts each channel pixel by pixel: 255 - value, so (10, 200, 255) becomes (245,
            /// 55, 0). The loop bounds come from the source size, so destBmp must be at least as
            /// large as the source or SetPixel throws.
            /// </summary>
            public static void DrawInverse(Graphics dest, int destX, int destY, int destWidth, int destHeight, Bitmap source, int srcX, int srcY)
            {
                Bitmap destBmp = new Bitmap(destWidth, destHeight, PixelFormat.Format16bppRgb555);
                for (int j = 0; j < source.Width; j++)
                    for (int i = 0; i < source.Height; i++)
                        destBmp.SetPixel(j, i, Color.FromArgb(255
                                                              - source.GetPixel(j, i).R,
                                                              255 - source.GetPixel(j, i).G,
                                                              255 - source.GetPixel(j, i).B));

                dest.DrawImage(destBmp, destX, destY);
                destBmp.Dispose();
            }

            /// <summary>
            /// Inverts every byte of the pixel data in the encoded BMP stream, leaving its headers
            /// as they are, and then decodes the result again.
            /// </summary>
            public static void DrawInverse2(Graphics dest, int destX, int destY, int destWidth, int destHeight, Bitmap source, int srcX, int srcY)
            {
                MemoryStream fs = new MemoryStream();
                source.Save(fs, ImageFormat.Bmp);
                byte[] img = fs.ToArray();
                byte[] img2 = (byte[])img.Clone();
                // Bytes 10 to 13 of the BMP file header hold the offset of the pixel data.
                for (int i = BitConverter.ToInt32(img, 10); i < img.Length; i++)
                    img2[i] = Convert.ToByte(255 - img[i]);
                MemoryStream fs2 = new MemoryStream(img2);
                Bitmap source2 = new Bitmap(fs2);
                dest.DrawImage(source2, destX, destY);
                source2.Dispose();
                fs.Close();
                fs2.Close();
            }

            /// <summary>
            /// Builds a new bitmap the same size as the source, each RGB channel set to 255 minus
            /// the original; the alpha of the result is always 255. The caller owns the returned
            /// bitmap.
            /// </summary>
            public static Bitmap GetInverse(Bitmap source)
            {
                Bitmap imgInverse = new Bitmap(source.Width, source.Height);
                for (int j = 0; j < source.Width; j++)
                    for (int i = 0; i < source.Height; i++)
                        imgInverse.SetPixel(j, i, Color.FromArgb(255
                                                              - source.GetPixel(j, i).R,
                                                              255 - source.GetPixel(j, i).G,
                                                              255 - source.GetPixel(j, i).B));
                return imgInverse;
            }
        }

        /// <summary>Represents a rectangle cordinates.</summary>
        public sealed class RECT
        {
            /// <summary>Draws a rentangle with rounded edges</summary>
            [DllImport("coredll.dll", SetLastError = true)]
            public static extern bool RoundRect(IntPtr hdc, int nLeftRect, int nTopRect, int nRightRect, int nBottomRect, int nWidth, int nHeight);
        }

        /// <summary>
        /// Fills a rectangle with a linear two-colour gradient through GradientFill.
        /// </summary>
        public sealed class GradientFill
        {
            public enum FillDirection
            {
                LeftToRight = 0,
                TopToBottom = 1
            }
            /// <summary>
            /// fillDir is passed on as the GradientFill mode, so LeftToRight and TopToBottom must
            /// stay equal to GRADIENT_FILL_RECT_H and GRADIENT_FILL_RECT_V.
            /// </summary>
            public static bool Fill(Graphics gr, Rectangle rc, Color startColor, Color endColor, FillDirection fillDir)
            {
                Win32Helper.TRIVERTEX[] tvert = new Win32Helper.TRIVERTEX[2];
                // first point
                tvert[0] = new Win32Helper.TRIVERTEX(rc.X, rc.Y, startColor);
                // second point
                tvert[1] = new Win32Helper.TRIVERTEX(rc.Right, rc.Bottom, endColor);
                // fill rect structure

                Win32Helper.GRADIENT_RECT[] rect =
                    new Win32Helper.GRADIENT_RECT[]{new Win32Helper.GRADIENT_RECT(0, 1)};
                IntPtr dev = gr.GetHdc();
                bool b = Win32Helper.GradientFill(dev, tvert, (uint)tvert.Length,
                                          rect, (uint)rect.Length,
                                          (uint)fillDir);
                // The error code is read before ReleaseHdc so that a later call cannot overwrite
                // it.
                Debug.Assert(b, string.Format("GradientFill failed: {0}", Marshal.GetLastWin32Error()));
                gr.ReleaseHdc(dev);
                return b;
            }
        }

        public sealed class Win32Helper
        {
            /// <summary>
            /// The structure used to define color and coordinates of vertices for a gradient-filled rectangle or triangle.
            /// </summary>
            public struct TRIVERTEX
            {
                public int x;
                public int y;
                public ushort Red;
                public ushort Green;
                public ushort Blue;
                public ushort Alpha;
                public TRIVERTEX(int x, int y, Color color) : this(x, y, color.R, color.G, color.B, color.A) { }
                public TRIVERTEX(int x, int y, ushort red, ushort green, ushort blue, ushort alpha)
                {
                    this.x = x;
                    this.y = y;
                    // GradientFill takes 16-bit colour channels, so each 8-bit value is moved to
                    // the high byte: 0xFF becomes 0xFF00 and 0x80 becomes 0x8000.
                    this.Red = (ushort)(red << 8);
                    this.Green = (ushort)(green << 8);
                    this.Blue = (ushort)(blue << 8);
                    this.Alpha = (ushort)(alpha << 8);
                }
            }
            public const int GRADIENT_FILL_RECT_H = 0x00;
            public const int GRADIENT_FILL_RECT_V = 0x01;

            /// <summary>
            /// Struct that represents the coordinates of the upper-left vertex and lower-right vertex for a rectangle.
            /// </summary>
            public struct GRADIENT_RECT
            {
                /// <summary>
                /// Specifies the vertex number of the vertex.
                /// </summary>
                public uint UpperLeft;
                /// <summary>
                /// Specifies the vertex number of the vertex.
                /// </summary>
                public uint LowerRight;

                public GRADIENT_RECT(uint ul, uint lr)
                {
                    UpperLeft = ul;
                    LowerRight = lr;
                }
            }

            /// <summary>
            /// The GradientFill function fills rectangle and triangle structures.
            /// </summary>
            [DllImport("coredll.dll", SetLastError = true)]
            public static extern bool GradientFill(
                IntPtr hdc, TRIVERTEX[] pVertex,
                uint dwNumVertex,
                GRADIENT_RECT[] pMesh,
                uint dwNumMesh, uint dwMode);
        }
    }
}
