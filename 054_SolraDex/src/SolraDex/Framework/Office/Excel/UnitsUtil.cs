namespace SolraDex.Framework.Office.Excel
{
    /// <summary>
    /// 长度单位换算（英寸、像素、厘米），AsposeCells 换算列宽与图片尺寸时使用；按 96 dpi 计。
    /// </summary>
    public static class UnitsUtil
    {
        private const double Dpi = 96;

        public static double InchToPixel(double inch)
        {
            return inch * Dpi;
        }

        public static double PixelToInch(double pixel)
        {
            return pixel / Dpi;
        }

        public static double InchToCM(double inch)
        {
            return inch * 2.54;
        }
    }
}
