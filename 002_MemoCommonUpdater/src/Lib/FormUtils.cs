/*
 * Clips a form to a rounded rectangle by building a GraphicsPath from four corner quarter-circles
 * and three rectangles and setting it as the form's Region. The shape uses the form's size at call
 * time, so it must be called again after a resize.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace MemoCommonUpdater.Lib
{
    internal static class FormUtils
    {
        /// <summary>
        /// フォームの四隅をマルくします。
        /// </summary>
        /// <param name="form">丸くするフォーム</param>
        /// <param name="radius">角の丸さ</param>
        internal static void RoundFormCorner(Form form, int radius)
        {
            // Each corner pie sits in a square of side 2×radius; radius 10 on a 200x100 form gives
            // 20x20 squares.
            int dia = radius * 2;

            GraphicsPath gp = new GraphicsPath();
            // 各隅を扇形で丸める
            gp.AddPie(0, 0, dia, dia, 180, 90);
            gp.AddPie(form.Width - dia, 0, dia, dia, 270, 90);
            gp.AddPie(0, form.Height - dia, dia, dia, 90, 90);
            gp.AddPie(form.Width - dia, form.Height - dia, dia, dia, 0, 90);
            // 各四角形を Region に加える
            gp.AddRectangle(new Rectangle(radius, 0,
                form.Width - dia, form.Height));
            // A full-height middle strip from radius to Width−radius plus two side strips between
            // the pies fill the rest. The pieces only meet at edges, so no overlap is left
            // unfilled.
            gp.AddRectangle(new Rectangle(0, radius,
                radius, form.Height - dia));
            gp.AddRectangle(new Rectangle(form.Width - radius, radius,
                radius, form.Height - dia));
            // Form の Region を変更する
            form.Region = new Region(gp);
            // The Region is built from the path before the path is disposed.
            gp.Dispose();
        }

    }
}
