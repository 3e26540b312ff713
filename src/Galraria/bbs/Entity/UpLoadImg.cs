/*
 * Resizes images with System.Drawing and writes the results to disk as JPEG. The static thumbnail
 * routine reads a file by path, picks an output size from a mode string and draws the whole source
 * into a bitmap of that size. The instance routine reads public fields that the caller sets before
 * calling save(). It reads the posted upload and can write size-limited previews. It then stores
 * the upload unchanged, or writes a scaled copy with an optional image or text watermark, and
 * returns "width,height" or a negative code string. Paths go through the current request's
 * MapPath, and the helpers below supply preview names, watermark positions and text colour.
 */
using System;

namespace Galraria.bbs.Entity
{
    public class UpLoadImg
    {
        /// <summary>
        /// 改变图片大小 MakeThumbnail(路径，路径， 宽度， 高度，模式)
        /// HW:以高端为主，不足区顶0 W：以宽为主 H：以高为主，CUT：以最合适大小等比例剪切
        /// </summary>
        ///<param name="originalImagePath">原始图片路径</param>
        /// <param name="thumbnailPath">生成的缩略图保存路径</param>
        /// <param name="width">缩略图的宽度</param>
        /// <param name="height">缩略图的高度</param>
        /// <param name="mode">生成缩略图的方式(CUT 按比例截取,HW 按比例截取高宽,W 按宽度缩放,H 按高度缩放)</param>

        public static void MakeThumbnail(string originalImagePath, string thumbnailPath,int width, int height, string mode)
        {
            // The image is loaded from disk and released only in the finally at the end. The
            // source rectangle is always the full image, so the mode changes only the output size.
            System.Drawing.Image originalImage = System.Drawing.Image.FromFile(originalImagePath);

            // Starts from the requested box. HW and any unrecognised mode keep both values, so the
            // output is stretched to exactly width by height whatever the aspect ratio.
            int towidth = width;//新的高宽
            int toheight = height;

            // x, y, bgw and bgh form the source rectangle for DrawImage. They never change from
            // the full image bounds, so nothing is cropped.
            int x = 0;
            int y = 0;           
            int ow = originalImage.Width;//老的高宽
            int oh = originalImage.Height;
            int bgw = originalImage.Width;
            int bgh = originalImage.Height;


            switch (mode)
            {
                case "HW"://与高度比例
                    break;
                case "W"://按宽度比例
                    // The integer math multiplies before it divides: an 800x600 source with width
                    // 200 gives 600*200/800 = 150, truncated toward zero.
                    toheight = originalImage.Height * width / originalImage.Width;
                    break;
                case "H"://按高度比例
                    // This is the same rule keyed on height: 800x600 with height 150 gives
                    // 800*150/600 = 200.
                    towidth = originalImage.Width * height / originalImage.Height;
                    break;
                case "CUT"://按比例剪切
                    /*
                    1.关于不是占满而是占面积最大
                    2.关于不放大，小图不变
                    */
                    if(ow > width && oh > height)
                    {
                        // Reached only when the source is larger than the box in both dimensions.
                        // hw is the short side divided by the long side, so it is at most 1;
                        // 800x600 gives 0.75.
                        double hw = Math.Min(ow, oh) / (double)Math.Max(ow, oh);

                        // For a portrait source the height is pinned to the requested height and
                        // the width shrinks by the ratio, so 600x800 into 200x200 gives 150x200.
                        // The requested width is not used here.
                        if (ow < oh)//高比较大
                        {
                            toheight = height;
                            towidth = (int)(toheight * hw);
                        }
                        else if (ow > oh)//宽比较大
                        {
                            // For a landscape source, 800x600 into 200x200 gives 200x150.
                            towidth = width;
                            toheight = (int)(towidth * hw);
                        }
                        else
                        { //相等
                            // A square source fills the requested box exactly, even when the box
                            // is not square.
                            towidth = width;
                            toheight = height;
                        }
                    }
                    else
                    {
                        // Reached when at least one source dimension already fits. The scale is
                        // the smaller fit factor, capped at 1 so nothing is enlarged: 100x50 into
                        // 200x40 gives min(1, min(2, 0.8)) = 0.8, so 80x40.
                        double scale = Math.Min(1.0, Math.Min(width / (double)ow, height / (double)oh));
                        // Max(1, ...) keeps each side at least one pixel, because the Bitmap
                        // constructor needs positive sizes.
                        towidth = Math.Max(1, (int)(ow * scale));
                        toheight = Math.Max(1, (int)(oh * scale));
                    }
                    // These resets repeat the initial values, so the whole source is still drawn.
                    x = 0;
                    y = 0;
                    bgw = originalImage.Width;
                    bgh = originalImage.Height;
                    break;
                default:
                    break;
            }

            //新建一个bmp图片
            System.Drawing.Image bitmap = new System.Drawing.Bitmap(towidth, toheight);

            //新建一个画板
            System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bitmap);

            //设置高质量插值法
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.High;

            //设置高质量,低速度呈现平滑程度
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;

            //清空画布并以透明背景色填充
            g.Clear(System.Drawing.Color.Transparent);

            //在指定位置并且按指定大小绘制原图片的指定部分
            g.DrawImage(originalImage, new System.Drawing.Rectangle(0,0, towidth, toheight),
            new System.Drawing.Rectangle(x, y, bgw, bgh),
            System.Drawing.GraphicsUnit.Pixel);

            // Only the save is guarded. The finally releases the source image, the bitmap and the
            // Graphics whether or not Save throws, and the caught exception goes on to the caller.
            try
            {
                //以jpg格式保存缩略图
                bitmap.Save(thumbnailPath, System.Drawing.Imaging.ImageFormat.Jpeg);
            }
            catch (System.Exception e)
            {
                throw e;
            }
            finally
            {
                originalImage.Dispose();
                bitmap.Dispose();
                g.Dispose();
            }
        }

        /// <summary>
        /// This is the posted upload that save() decodes and may store as is; it must be set before
        /// the call.
        /// </summary>
        public System.Web.HttpPostedFile file = null;
        /// <summary>
        /// Watermark position: 1 to 9 pick fixed spots in modarray, and any other value takes
        /// coordinates from modpics.
        /// </summary>
        public int mod = 0;
        /// <summary>
        /// 0 means no watermark, 1 draws the configured logo image and 2 draws text. Other values
        /// save the scaled image without a mark.
        /// </summary>
        public int add = 0;
        /// <summary>
        /// When true, save() scales the image to fit the "w,h" box in zoompics.
        /// </summary>
        public bool zoom = false;
        /// <summary>
        /// When true, save() first writes one preview for each "w,h" entry in viewpics.
        /// </summary>
        public bool view = false;
        /// <summary>
        /// Pixel margin used by modarray and by the logo fit check.
        /// </summary>
        public int padding = 0;
        /// <summary>
        /// Virtual path that goes through mappath for the main image and, via viewpath, for the
        /// previews.
        /// </summary>
        public string path;
        public string text;
        /// <summary>
        /// The "w,h" box of the text watermark, used only to work out its position.
        /// </summary>
        public string textwh;
        public string font;
        public float size;
        /// <summary>
        /// Six hex digits, with an optional leading '#', parsed by GenerateColor.
        /// </summary>
        public string colorstring;
        /// <summary>
        /// The "x,y" watermark position used when mod is outside 1 to 9.
        /// </summary>
        public string modpics;
        public string zoompics;
        /// <summary>
        /// Preview boxes separated by '|', each "w,h", for example "200,200|100,100".
        /// </summary>
        public string viewpics;

        /// <summary>
        /// Returns "width,height" of the stored image. It returns "-3" when zoom is on but zoompics
        /// is missing or not two values, and "-4" when add is 2 but textwh is missing or not two
        /// values. Previews are written before these checks, so an error return can still leave
        /// preview files behind.
        /// </summary>
        public string save()
        {
            // The upload is decoded once and reused for the previews and the main image; width and
            // height are its original pixel size.
            System.Drawing.Image img = System.Drawing.Image.FromStream(file.InputStream);
            int width = img.Width;
            int height = img.Height;
            if (view)
            {
                if (viewpics!=null&&viewpics != "")
                {
                    // Only entries that split into exactly two values make a file, and viewnum
                    // advances only for those, so skipped entries leave no gap in the underscore
                    // suffixes.
                    string[] viewpic = viewpics.Split('|');
                    int viewnum = 0;
                    for (int i = 0; i < viewpic.Length; i++)
                    {
                        if (viewpic[i] != null && viewpic[i] != "")
                        {
                            string[] view = viewpic[i].Split(',');
                            if (view.Length == 2)
                            {
                                float viewWidth = Convert.ToSingle(view[0]);
                                float viewHeight = Convert.ToSingle(view[1]);
                                float bi;
                                // Shrinks by the larger ratio so both sides fit: 800x600 into
                                // 200x200 gives bi1 = 4 and bi2 = 3, so bi = 4 and the preview is
                                // 200x150. Images already inside the box keep their size.
                                if ((width > viewWidth) || (height > viewHeight))
                                {
                                    float bi1 = width / viewWidth;
                                    float bi2 = height / viewHeight;
                                    bi = bi2 - bi1 > 0 ? bi2 : bi1;
                                    viewWidth = width / bi;
                                    viewHeight = height / bi;
                                }
                                else
                                {
                                    viewWidth = width;
                                    viewHeight = height;
                                }
                                // Convert.ToInt32 rounds a float to the nearest integer, so 266.67
                                // becomes 267.
                                System.Drawing.Bitmap viewimg = new System.Drawing.Bitmap(Convert.ToInt32(viewWidth), Convert.ToInt32(viewHeight));
                                System.Drawing.Graphics viewg = System.Drawing.Graphics.FromImage(viewimg);
                                viewg.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.High;
                                viewg.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                                viewg.DrawImage(img, 0, 0, Convert.ToInt32(viewWidth), Convert.ToInt32(viewHeight));
                                // The first preview goes to the path with one underscore before
                                // ".jpg", the second with two, and so on.
                                viewimg.Save(mappath(viewpath(path, viewnum)), System.Drawing.Imaging.ImageFormat.Jpeg);
                                viewg.Dispose();
                                viewimg.Dispose();
                                viewnum++;
                            }
                        }
                    }
                }
            }
            float smallimgWidth = 0;
            float smallimgHeight = 0;
            // With neither scaling nor a watermark, the uploaded bytes are stored as sent in their
            // original format, with no JPEG re-encoding.
            if (zoom == false && add == 0)
            { //如果不压缩也没水印勾2选

                //直接上传
                file.SaveAs(mappath(path));


                img.Dispose();

                return width.ToString() + "," + height.ToString();
            }
            if (zoom)
            { //压缩比例选中
                if (zoompics == null || zoompics == "")
                {
                    img.Dispose();

                    return "-3";//压缩尺寸未设置
                }
                else
                {
                    // The value must split into exactly two parts, width and height.
                    string[] pic = array(zoompics);
                    if (pic.Length != 2)
                    {
                        img.Dispose(); //释放资源

                        return "-3";//压缩尺寸错误，可能以逗号分隔
                    }
                    else
                    {
                        smallimgWidth = Convert.ToSingle(pic[0]);
                        smallimgHeight = Convert.ToSingle(pic[1]);

                        // This uses the same fit rule as the previews: 1000x500 into 400x400 gives
                        // bi1 = 2.5 and bi2 = 1.25, so bi = 2.5 and the result is 400x200. Smaller
                        // images are not enlarged.
                        if (((width - smallimgWidth) > 0) || ((height - smallimgHeight) > 0))
                        { //当图片比设置的大小否半径都小就保持原样
                            //以下两行依据大的为准则，而且两边都不会越出
                            float bi;
                            float bi1 = width / smallimgWidth;
                            float bi2 = height / smallimgHeight;
                            bi = bi2 - bi1 > 0 ? bi2 : bi1;
                            smallimgWidth = width / bi;
                            smallimgHeight = height / bi;
                        }
                        else
                        {
                            smallimgWidth = width;
                            smallimgHeight = height;
                        }
                    }
                }
            }
            else
            {
                // Zoom is off but a watermark is requested, so the image is marked at its original
                // size.
                smallimgWidth = width;
                smallimgHeight = height;
            }

            //以下代码要用来生成缩略图，上面一大堆代码是为了截取缩略图到底要多大
            string logofile = Galraria.Utils.Config.Settings["LogoPath"];

            // The bitmap size is rounded, while the returned string uses the unrounded floats, so
            // the result can hold fractions.
            System.Drawing.Bitmap bt = new System.Drawing.Bitmap(Convert.ToInt32(smallimgWidth), Convert.ToInt32(smallimgHeight));
            System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bt);
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.High;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            g.DrawImage(img, 0, 0, Convert.ToInt32(smallimgWidth), Convert.ToInt32(smallimgHeight));
            if (add == 1)
            {
                string strImagePath = Utils.Fetch.MapPath("templates/" + Utils.Fetch.CurrentTemplateName + "/images/" + logofile);
                System.Drawing.Image waterImage = System.Drawing.Image.FromFile(strImagePath);
                int picWidth = waterImage.Width;
                int picHeight = waterImage.Height;

                // The logo must fit inside the image with the padding on both axes, or the image
                // is saved without a mark. A 120-wide logo with padding 10 needs an image at least
                // 130 wide: 120 - 130 + 10 = 0 is not above 0.
                if (((picWidth - smallimgWidth) + padding > 0) || ((picHeight - smallimgHeight) + padding > 0))
                {
                    waterImage.Dispose();

                    bt.Save(mappath(path), System.Drawing.Imaging.ImageFormat.Jpeg);
                }
                else
                {
                    // temp holds the top-left corner as two strings, and the logo is drawn there
                    // at its own size without scaling.
                    string[] temp = modarray(mod, Convert.ToInt32(smallimgWidth), Convert.ToInt32(smallimgHeight), modpics, picWidth, picHeight, padding);

                    System.Drawing.Rectangle toRectangle = new System.Drawing.Rectangle(Convert.ToInt32(temp[0]), Convert.ToInt32(temp[1]), picWidth, picHeight);
                    System.Drawing.GraphicsUnit fromsize = System.Drawing.GraphicsUnit.Pixel;
                    g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.High;
                    g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                    g.DrawImage(waterImage, toRectangle, 0, 0, picWidth, picHeight, fromsize);

                    waterImage.Dispose();
                    bt.Save(mappath(path), System.Drawing.Imaging.ImageFormat.Jpeg);
                }
            }
            else if (add == 2)//文字
            {
                // textwh only feeds the positioning in modarray. The font and size decide how
                // large the drawn text really is, and no fit check is made for text.
                if (textwh != null && textwh != "")
                {
                    string[] wh = textwh.Split(',');
                    if (wh.Length == 2)
                    {
                        System.Drawing.Color color = System.Drawing.Color.Empty;
                        // The colour is parsed before the box numbers, and colorstring must not be
                        // null.
                        color = GenerateColor(colorstring);

                        int wwidth = Convert.ToInt32(wh[0]);
                        int wheight = Convert.ToInt32(wh[1]);

                        string[] temp = modarray(mod, Convert.ToInt32(smallimgWidth), Convert.ToInt32(smallimgHeight), modpics, wwidth, wheight, padding);

                        g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.High;
                        g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                        g.DrawString(text, new System.Drawing.Font(font, size), new System.Drawing.SolidBrush(color), Convert.ToInt32(temp[0]), Convert.ToInt32(temp[1]));
                        bt.Save(mappath(path), System.Drawing.Imaging.ImageFormat.Jpeg);
                    }
                    else
                    {

                        g.Dispose();
                        bt.Dispose();
                        img.Dispose();
                        // "-4" means the text box size is not two values; the main image has not
                        // been saved.
                        return "-4";
                    }

                }
                else
                {
                    g.Dispose();
                    bt.Dispose();
                    img.Dispose();
                    return "-4";
                }
            }
            else
            {
                // Reached for zoom-only uploads and for add values other than 1 or 2.
                bt.Save(mappath(path), System.Drawing.Imaging.ImageFormat.Jpeg);
            }
            // Shared cleanup for every save path that reaches the end.
            g.Dispose();
            bt.Dispose();
            img.Dispose();

            return smallimgWidth.ToString() + "," + smallimgHeight.ToString();
        }

        /// <summary>
        /// Appends num + 1 underscores before each ".jpg": "pics/a.jpg" with num 0 gives
        /// "pics/a_.jpg", and with num 1 it gives "pics/a__.jpg". Replace is case-sensitive, so a
        /// path without a lowercase ".jpg" comes back unchanged.
        /// </summary>
        public string viewpath(string str, int num)
        {
            string @out = "";
            for (int i = 0; i <= num; i++)
            {
                @out = @out + "_";
            }
            return str.Replace(".jpg", @out + ".jpg");
        }

        /// <summary>
        /// Splits a "w,h" setting; the caller checks how many parts it got.
        /// </summary>
        public string[] array(string str)
        {
            return str.Split(',');
        }

        /// <summary>
        /// Resolves a virtual path against the current request, so it needs HttpContext.Current.
        /// </summary>
        public string mappath(string mpath)
        {
            return System.Web.HttpContext.Current.Server.MapPath(mpath);
        }

        /// <summary>
        /// Returns the watermark's top-left corner as two strings. Cases 1 to 9 form a 3x3 grid:
        /// top row, vertically centred row, bottom row, each going left, centre, right. For a
        /// 400x300 image, a 100x50 mark and padding 10, case 3 gives 290,10 and case 5 gives
        /// 150,125.
        /// </summary>
        public string[] modarray(int ymod, int width, int height, string str, int pwidth, int pheight, int padd)
        {
            switch (ymod)
            {
                case 1:
                    return (Convert.ToString(padd) + "," + Convert.ToString(padd)).Split(',');
                case 2:
                    return (Convert.ToString((width - pwidth) / 2) + "," + Convert.ToString(padd)).Split(',');
                case 3:
                    return (Convert.ToString(width - pwidth - padd) + "," + Convert.ToString(padd)).Split(',');
                case 4:
                    return (Convert.ToString(padd) + "," + Convert.ToString((height - pheight) / 2)).Split(',');
                case 5:
                    return (Convert.ToString((width - pwidth) / 2) + "," + Convert.ToString((height - pheight) / 2)).Split(',');
                case 6:
                    return (Convert.ToString(width - pwidth - padd) + "," + Convert.ToString((height - pheight) / 2)).Split(',');
                case 7:
                    return (Convert.ToString(padd) + "," + Convert.ToString(height - pheight + padd)).Split(',');
                case 8:
                    return (Convert.ToString((width - pwidth) / 2) + "," + Convert.ToString(height - pheight + padd)).Split(',');
                case 9:
                    return (Convert.ToString(width - pwidth - padd) + "," + Convert.ToString(height - pheight + padd)).Split(',');
                default:
                    // Any other mode returns modpics split on commas; the caller reads the first
                    // two entries as x and y.
                    return str.Split(',');
            }
        }

        /// <summary>
        ///  根据一个颜色形xxxxx或#xxxxx返回颜色
        /// </summary>
        /// <param name="colorstring">颜色值</param>
        /// <returns></returns>
        public static System.Drawing.Color GenerateColor(string colorstring)
        {
            // TrimStart removes every leading '#', not just one.
            if ((colorstring.StartsWith("#")))
            {
                colorstring = colorstring.TrimStart(new char[] { '#' });
            }
            // The length check and the overflow catch report through Prompt, and the code after
            // them depends on what Prompt does. Non-hex characters raise FormatException, which is
            // not caught here.
            if (6 != colorstring.Length)
            {
                Galraria.bbs.Handlers.UtilityHandler.Prompt("非法的颜色代码");
            }
            Int32 icolorvalue = 0;

            try {
                icolorvalue = Convert.ToInt32(colorstring, 16);
            }
            catch (OverflowException e) 
            {
                Galraria.bbs.Handlers.UtilityHandler.Prompt("非法的颜色代码" + "-" + e.Message);
            }
            // Splits the 24-bit value into red, green and blue bytes with full opacity: "#FF8000"
            // gives 255, 128, 0.
            return System.Drawing.Color.FromArgb(((Int32)(icolorvalue & 0xff0000)) >> 16, ((Int32)(icolorvalue & 0xff00)) >> 8, (Int32)(icolorvalue & 0xff));
        }
    }
}
