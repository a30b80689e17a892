/*
 * Builds ZPL label command text and sends it to a named printer, renders text into bitmaps, turns
 * a bitmap into the hex data of a graphic download command, and checks scanned codes against
 * prefixes. The caller concatenates field strings from PrintTextString and PrintBarString, wraps
 * them with PrintString, and passes the result to LabelPrint. For images, CreateImage or
 * CreateImage2 makes the bitmap, ConvertImageToCode packs it into hex rows, and CreateBmpZPL adds
 * the byte counts taken from the bitmap size.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Drawing;
using System.Windows.Forms;

namespace GARVOZA.Common
{
    public class BarcodeUtils
    {

        #region 标签打印方法、图片方法
        public static string PrintTextString(string baseX, string baseY, string txtH, string txtW, string txtContent) 
        {
            // Places a text field at dot position baseX,baseY in font D, normal orientation, at
            // the given height and width. Every argument is pasted in as is, so the caller must
            // pass numeric text, and each field ends with ^FS and a line break.
            return "^FO" + baseX + "," + baseY + "^ADN," + txtH + "," + txtW + "^CI0^FD" + txtContent + "^FS\r\n";

        } //常规文本打印

        // 条码打印
        public static string PrintBarString(string baseX, string baseY, string linewidth, string ratio, string height, string barcode) 
        {
            // ^FT positions the field, ^BY sets module width, ratio and bar height, and ^BCN gives
            // a Code 128 symbol with no human-readable line. For example
            // ("50","100","2","3","80","A123") yields ^FT50,100^BY2,3,80^BCN,,N,N^FDA123^FS.
            return "^FT" + baseX + "," + baseY + "^BY" + linewidth + "," + ratio + "," + height + "^BCN,,N,N^FD" + barcode + "^FS\r\n";//条码打印
        }

        //标签打印通用
        public string PrintString(string printStr)
        {
            // Puts the concatenated field strings between ^XA and ^XZ, the start and end of one
            // label.
            StringBuilder strLabel = new StringBuilder();
            strLabel.Append("^XA\r\n");
            strLabel.Append(printStr);
            strLabel.Append("^XZ");
            return strLabel.ToString();
        }

        //标签打印
        public bool LabelPrint(string printerName, string printStr)
        {
            // Returns whatever RawPrinterHelper.SendStringToPrinter reports. The string should
            // already be a whole label from PrintString.
            return  RawPrinterHelper.SendStringToPrinter(printerName, printStr);      
        }

        #region 一：转化成图片画出来

        //创建图片
        public static Bitmap CreateImage(string data, Font f)
        {
            // Returns null for null or empty text. Otherwise the caller owns the returned bitmap
            // and must dispose it.
            if (string.IsNullOrEmpty(data))
                return null;
            // A temporary TextBox measures the text in the given font. The bitmap takes the box's
            // preferred width and a height scaled by the number of text lines.
            TextBox textBox = new TextBox();
            textBox.Text = data;
            textBox.Font = f;
            Bitmap oldBmp = new Bitmap(textBox.PreferredSize.Width, (textBox.PreferredSize.Height - 5) * textBox.Lines.Length);
            Graphics g = Graphics.FromImage(oldBmp);
            // Both gradient colours are black, so the brush paints solid black text on the white
            // background.
            System.Drawing.Drawing2D.LinearGradientBrush brush = new System.Drawing.Drawing2D.LinearGradientBrush(new Rectangle(0, 0, oldBmp.Width, oldBmp.Height),
                Color.Black, Color.Black, 1.2f, true);
            g.Clear(Color.White);
            g.DrawString(data, f, brush, 1, 1);
            g.Dispose(); brush.Dispose(); textBox.Dispose();
            return oldBmp;
        }

        //创建图片
        public static Bitmap CreateImage2(string data, Font f)
        {      
            if (string.IsNullOrEmpty(data))
                return null;
            TextBox textBox = new TextBox();
            textBox.Text = data;
            textBox.Font = f;
            Bitmap oldBmp = new Bitmap(textBox.PreferredSize.Width, (textBox.PreferredSize.Height - 5) * textBox.Lines.Length);
            Graphics g = Graphics.FromImage(oldBmp);
            System.Drawing.Drawing2D.LinearGradientBrush brush = new System.Drawing.Drawing2D.LinearGradientBrush(new Rectangle(0, 0, oldBmp.Width, oldBmp.Height),
                Color.Black, Color.Black, 1.2f, true);
            g.Clear(Color.White);
            g.DrawString(data, f, brush, 1, 1);
            // The text image is redrawn at exactly 300 pixels wide with the same height. Wider
            // text is squeezed and narrower text is stretched, and only this copy survives.
            Bitmap bmps = new Bitmap(300, oldBmp.Height);//创建图片大小 按需修改
            Graphics graphics = Graphics.FromImage(bmps);
            graphics.DrawImage(oldBmp, new Rectangle(0, 0, 300, oldBmp.Height), new Rectangle(0, 0, oldBmp.Width, oldBmp.Height), GraphicsUnit.Pixel);
            g.Dispose(); graphics.Dispose(); brush.Dispose(); textBox.Dispose(); oldBmp.Dispose();
            return bmps;
        }


        /// <summary>
        /// 生成~DG图像下载命令
        /// </summary>
        ///<param name="img">要转换的bitmap图象</param>
        ///<param name="imgCode">图像的十六进制代码</param>
        ///<param name="imgName">图像名称</param>
        /// <returns>返回命令字符串</returns>
        public static string CreateBmpZPL(Bitmap img, string imgCode,string imgName)
        {
            //数据长度
            string dataLength = ((img.Size.Width / 8 + (img.Size.Width % 8 == 0 ? 0 : 1)) * img.Size.Height).ToString();
            //图像宽度
            string rowBytes = (img.Size.Width / 8 + (img.Size.Width % 8 == 0 ? 0 : 1)).ToString();
            //命令字符串
            return string.Format("~DG" + imgName + ".GRF,{0},{1},{2}", dataLength, rowBytes, imgCode);
        }

        //图像转16进制代码
        /// <summary>
        /// 转换图像为十六进制,GDxx命令中可直接使用
        /// </summary>
        ///<param name="img">要转换的bitmap图象</param>
        /// <returns>ASCII十六进制字串</returns>
        public static string ConvertImageToCode(Bitmap img)
        {
            // Each pixel becomes one bit, the first pixel in the highest bit, with 1 for a dark
            // pixel. Eight bits make one two-digit hex byte, and each image row gets its own text
            // line.
            StringBuilder sbImgCode = new StringBuilder();

            long p = 0;
            long cols = 0;
            int n = 0;
            for (int y = 0; y < img.Size.Height; y++)
            {
                for (int x = 0; x < img.Size.Width; x++)
                {
                    n *= 2;
                    p = img.GetPixel(x, y).ToArgb();
                    string argbHex = p.ToString("X6");
                    // Only the low six hex digits are compared, so alpha is ignored (a transparent
                    // pixel has at least six digits too); the comparison is ordinal on the text,
                    // not numeric per channel.
                    if (argbHex.Substring(argbHex.Length - 6, 6).CompareTo("BBBBBB") < 0)
                    {
                        n++;
                    }

                    cols += 1;

                    if (x == img.Size.Width - 1)
                    {
                        // A row whose width is not a multiple of eight leaves a partial byte,
                        // which is shifted left so its low bits are zero. For a width of 10, with
                        // the last two pixels dark then light, n = 2 and cols = 2, so n becomes 2
                        // × 64 = 128 and "80" is appended.
                        if (cols < 8)
                        {
                            n *= 1 << (8 - (int)cols);
                            sbImgCode.Append(n.ToString("X").PadLeft(2, '0'));
                            n = 0;
                            cols = 0;
                        }
                    }

                    // When the width is a multiple of eight, cols reaches 8 on the last pixel, so
                    // the partial branch above never runs and bytes stay aligned to rows.
                    if (cols == 8)
                    {
                        sbImgCode.Append(n.ToString("X").PadLeft(2, '0'));
                        n = 0;
                        cols = 0;
                    }

                }
                // The newline after each row matches the per-row byte count that CreateBmpZPL
                // gives in its header.
                sbImgCode.Append(Environment.NewLine);
            }
            return sbImgCode.ToString();
        }
        #endregion
      
        #endregion

        // 验证条码前缀
        public static bool validateBarcode(string M_str_src, string M_str_prefix)
        {
            // The prefix goes into the pattern as regex text, not as a literal. After it the
            // source may hold only ASCII digits, zero or more: with prefix BX, "BX0012" and "BX"
            // match but "BX12A" does not.
            return Regex.IsMatch(M_str_src, "(^" + M_str_prefix + "[0-9]*$)");
        }

        /// <summary>
        /// 验证箱码前缀
        /// </summary>
        public static bool validateBoxCode(string M_str_src, string[] M_str_prefix)
        {
            // Tries the prefixes in array order and stops at the first match. An empty array
            // returns false.
            bool isBoxBarcode = false;
            foreach (var item in M_str_prefix)
            {
                 isBoxBarcode = Regex.IsMatch(M_str_src, "(^" + item + "[0-9]*$)");
                if (isBoxBarcode) { break; }

            }
            return  isBoxBarcode;
        }
    }

}
