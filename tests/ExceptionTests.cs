/*
 * Checks the rules of the exception row control and the top-to-bottom gradient fill. It reaches
 * the row's private controls by reflection through Form1Tests.Field.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace changeScreen_conf.Tests
{
    public class ExceptionTests
    {
        [Fact]
        public void RowRules()
        {
            // A new row counts as ready, but setting bReversePortrait alone makes bReady return
            // false.
            exception row = new exception();
            Assert.True(row.bReady());
            row.bReversePortrait = true;
            Assert.False(row.bReady());

            // Marking the row as Default renames it to Default, makes its name box read-only and
            // leaves its context menu with no entries.
            row.Default = true;
            Assert.Equal("Default", row.sName);
            Assert.True(Form1Tests.Field<TextBox>(row, "tbName").ReadOnly);
            Assert.Empty(Form1Tests.Field<ContextMenu>(row, "contextMenu1").MenuItems);

            // Delete on an empty row disposes it without asking.
            exception empty = new exception();
            Form1Tests.Field<MenuItem>(empty, "menuItem1").PerformClick();
            Assert.True(empty.IsDisposed);
        }

        [Fact]
        public void GradientFillsTopToBottom()
        {
            // A 10 by 100 bitmap gives the vertical fill 100 rows. Row 0 should match the start
            // colour and row 99 the end colour.
            using (Bitmap bitmap = new Bitmap(10, 100))
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                Assert.True(Utilities.GradientFill.Fill(g, new Rectangle(0, 0, 10, 100), Color.LightSteelBlue, Color.SteelBlue, Utilities.GradientFill.FillDirection.TopToBottom));
                AssertNear(Color.LightSteelBlue, bitmap.GetPixel(5, 0));
                AssertNear(Color.SteelBlue, bitmap.GetPixel(5, 99));
            }
        }

        /// <summary>
        /// Allows each channel to be up to 12 away in either direction, so the test does not depend
        /// on how the fill rounds its edge rows.
        /// </summary>
        static void AssertNear(Color expected, Color actual)
        {
            Assert.InRange(actual.R, expected.R - 12, expected.R + 12);
            Assert.InRange(actual.G, expected.G - 12, expected.G + 12);
            Assert.InRange(actual.B, expected.B - 12, expected.B + 12);
        }
    }
}
