/*
 * Fills a 4 by 4 source with one colour and draws it into an 8 by 8 target at (2, 2). Pixel (3, 3)
 * lies inside that area and must hold each channel subtracted from 255, so (10, 200, 255) becomes
 * (245, 55, 0).
 */
using System.Drawing;
using Xunit;

namespace changeScreen_conf.Tests
{
    public class UtilitiesTests
    {
        [Fact]
        public void DrawInverse2DrawsInvertedPixels()
        {
            using (Bitmap source = new Bitmap(4, 4))
            using (Bitmap target = new Bitmap(8, 8))
            using (Graphics g = Graphics.FromImage(target))
            {
                using (Graphics gs = Graphics.FromImage(source))
                    gs.Clear(Color.FromArgb(10, 200, 255));
                Utilities.PlatformAPIs.DrawInverse2(g, 2, 2, 4, 4, source, 0, 0);
                Assert.Equal(Color.FromArgb(245, 55, 0).ToArgb(), target.GetPixel(3, 3).ToArgb());
            }
        }
    }
}
