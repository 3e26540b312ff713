/*
 * Handles product listings attached to a forum topic. It checks the posted form values, stores an
 * optional image under the upload folder, and writes rows to the prefixed procounter and product
 * tables with SQL built as strings. NewData creates a counter row and a product row, and stamps
 * each with an "NB-" code built from the current time and the new row id. NewPostData adds only a
 * product under a counterid from the caller, then updates the user's experience, the topic
 * statistics and the board-list cache. EditData rewrites a product row, replacing its image file,
 * but raises an alert when traingcount is above zero; EditCounterData rewrites a topic's counter
 * descriptions. Text values pass through UbbCode.FilterXSS and Text.SqlEncode, while numeric
 * values go in through int.Parse.
 */
using System;
using System.Collections.Generic;
using Galraria.Data;
using Galraria.Utils;
using Galraria.bbs.Handlers;

namespace Galraria.bbs.Entity
{
    public partial class Article
    {
        public partial class product
        {
           /// <summary>
            /// 不使用交易柜台发布商品信息
            /// <param name="conn">连接</param>
            /// <param name="topicid">主题ID</param>
            /// </summary> 
            public void NewData(Connection conn, int topicid, User user, System.Web.HttpPostedFile mproimg, object prodesc, object counterdesc, object productdesc, object proname, object protype, object prooldprice, object pronowprice, object proaddress, object procount, object protrasport, object proenddate, object propostage_mail, object propostage_express, object propostage_ems)
               {
            // The checks below run one after another, and each calls UserAlert with a message
            // naming the bad field. Text fields are tested only for null, so an empty string
            // passes.
            if (counterdesc == null)
            {
                UtilityHandler.UserAlert("错误的参数：柜台介绍 。");
            }
            if (productdesc == null)
            {
                UtilityHandler.UserAlert("错误的参数：商品介绍。");
            }          
            if (proname == null)
            {
                UtilityHandler.UserAlert("错误的参数：商品名称 。");
            }

            if (protype == null)
            {
                UtilityHandler.UserAlert("错误的参数：商品类型  。");
            }
            // The original price must be non-null, pass RegExp.IsUnsNumeric and parse to a
            // positive int. The || chain short-circuits, so int.Parse runs only after the regex
            // test passes. A digit string beyond int range makes int.Parse throw
            // OverflowException.
            if (prooldprice == null || (!RegExp.IsUnsNumeric(prooldprice.ToString()))||(int.Parse(prooldprice.ToString()) <=0))
            {
                UtilityHandler.UserAlert("错误的参数：商品原价。");
            }
            // The current price follows the same rule: non-null, IsUnsNumeric, then greater than
            // zero after int.Parse.
            if (pronowprice == null || !RegExp.IsUnsNumeric(pronowprice.ToString()) || (int.Parse(pronowprice.ToString()) <=0))
            {
                UtilityHandler.UserAlert("错误的参数：商品现价。");
            }
            if (proaddress == null)
            {
                UtilityHandler.UserAlert("错误的参数：商品所在地  。");
            }
            // Quantity has no lower bound beyond IsUnsNumeric, so "0" passes here, unlike the two
            // prices.
            if (procount == null || !RegExp.IsUnsNumeric(procount.ToString()))
            {
                UtilityHandler.UserAlert("错误的参数：商品数量 。");
            }
            // protrasport is the delivery mode, and its raw string decides below whether the three
            // postage fields are checked.
            if (protrasport == null || !RegExp.IsUnsNumeric(protrasport.ToString()))
            {
                UtilityHandler.UserAlert("错误的参数：物流方式   。");
            }
            // IsDate decides which end-date formats pass. The raw string, not a parsed DateTime,
            // is what later goes into the insert.
            if (proenddate == null || !  IsDate(proenddate.ToString()))
            {
                UtilityHandler.UserAlert("错误的参数：有效期。");
            }
            // When Det returns true for the current time and the end-date string, the alert saying
            // the end date must be later than the posting time is raised.
            if (Article.convene.Det(System.DateTime.Now, proenddate.ToString()))
            {
                UtilityHandler.UserAlert("错误的参数：有效期要晚于发帖时间。");
            }
            // Postage is checked only when the delivery-mode string is not exactly "0"; with "0"
            // the postage values may be null. The comparison is on the string, so "00" counts as
            // non-zero.
            if ("0" != protrasport.ToString())
            {
                // int.Parse is called here with no regex test first, so a non-numeric postage
                // value throws FormatException instead of reaching the alert.
                if (propostage_mail == null || int.Parse(propostage_mail.ToString()) < 0)
                {
                    UtilityHandler.UserAlert("错误的参数：平邮费用。");
                }
                if (propostage_express == null || int.Parse(propostage_express.ToString()) < 0)
                {
                    UtilityHandler.UserAlert("错误的参数：快递费用。");
                }
                if (propostage_ems == null || int.Parse(propostage_ems.ToString()) < 0)
                {
                    UtilityHandler.UserAlert("错误的参数：EMS费用。");
                }
            }
            // Stays empty when no file is uploaded, and that empty string is what gets stored as
            // proimg.
            string proimg = "";
            // A file of one byte or less counts as no upload here.
            if (mproimg != null && mproimg.ContentLength > 1)
            {
                // CreateAttachFolder returns the folder part of the relative path, and the
                // generated file name is appended to it further down.
                proimg = UtilityHandler.CreateAttachFolder();
                if (proimg == string.Empty)
                {
                    UtilityHandler.UserAlert("创建文件夹失败，请到后台将论坛设置中AttachSaveAt选用“固定位置”");
                }

                //目前附件最大设为 50 K
                if (mproimg.ContentLength > (50 * 1024))
                {
                    // The limit is 50 * 1024 = 51200 bytes, so a 51201-byte file triggers this
                    // alert.
                    UtilityHandler.UserAlert("错误的参数：商品图标不能大于 50 K 。");
                }
                //允许上传的文件类型
                string fileExt = mproimg.FileName.Substring(mproimg.FileName.LastIndexOf(".")).ToLower();
                // The extension is taken from the last dot and lower-cased, so "A.B.JPG" gives
                // ".jpg". A name with no dot makes LastIndexOf return -1, and Substring then
                // throws. The stored name becomes folder + UserID + a random number from 100000 to
                // 899999 + extension; for example, user 42 and draw 123456 give folder +
                // "42123456.jpg". The file is saved under Config.uploadfiles at that path.
                if (fileExt != ".gif" && fileExt != ".jpg" && fileExt != ".jpng" && fileExt != ".bmp")
                {
                    UtilityHandler.UserAlert("错误的参数：图片格式不对，只能上传 .gif , .jpg, .jpng, .bmp 类型的图片。");
                }

                //处理目录
                proimg +=  user.UserID + new Random().Next(100000, 900000).ToString()+ fileExt;
                //上传文件
                mproimg.SaveAs(Fetch.MapPath(Config.uploadfiles + proimg));
            }

            // Marks the topic with class_label 3 before any product rows exist. topicid is an int,
            // so it is concatenated without quotes.
            conn.Execute("update " + Fetch.TablePrefix + "Topic set class_label=3 where topicid=" + topicid.ToString());
            // Builds a time stamp by joining the current year, month, day, hour, minute, second
            // and millisecond with no zero padding, so its length varies: month 3 adds "3" while
            // month 11 adds "11". DateTime.Now is read separately for each part.
            string numid = System.DateTime.Now.Year.ToString() + System.DateTime.Now.Month.ToString() + System.DateTime.Now.Day.ToString() + System.DateTime.Now.Hour.ToString() + System.DateTime.Now.Minute.ToString() + System.DateTime.Now.Second.ToString()+System.DateTime.Now.Millisecond.ToString();
            UbbCode UBB = new UbbCode();
            // The counter row holds the poster's name and id plus both descriptions. Each text
            // value goes through FilterXSS first and then SqlEncode, so the filtered, encoded form
            // is what is stored.
            string tempSQL1 = "insert into " + Fetch.TablePrefix + "procounter(topicid, username, userid, productdesc, counterdesc)values(" + topicid.ToString() + ",'" + Text.SqlEncode(user.Name) + "', " + user.UserID + ", '" + Text.SqlEncode(UBB.FilterXSS(productdesc.ToString())) + "', '" + Text.SqlEncode(UBB.FilterXSS(counterdesc.ToString())) + "')";
            // The insert and SCOPE_IDENTITY run as one batch through GetScalar, so the returned
            // scalar is the identity of the counter row just added. It serves as counterid below.
            var counterid = conn.GetScalar(tempSQL1 + ";SELECT CAST(SCOPE_IDENTITY() AS int)").ToString();

            // The counter code is "NB-" + time stamp + "-" + row id; for example, stamp S and row
            // 17 give "NB-S-17".
            string counter = "NB-" + numid + "-" + counterid;
            // Written back in a second statement because the row id is known only after the
            // insert.
            conn.Execute("update " + Fetch.TablePrefix + "procounter set counterid='" + Text.SqlEncode(counter.ToString()) + "' where id=" + int.Parse(counterid));
            string proinsertsql;
            // The two insert forms differ only in the postage columns. For Access they go in as
            // quoted strings, with null becoming an empty string; otherwise they go in as unquoted
            // integers.
            if (conn.Provider == Galraria.Utils.DbProviderEnum.Access)
            {
                proinsertsql = "insert into " + Fetch.TablePrefix + "product(proimg, proname, protype, prodesc, prooldprice, pronowprice, proaddress, procount, protrasport, propostage_mail, propostage_express, propostage_ems, proenddate, counterid, trapaytype)values('" + Text.SqlEncode(proimg) + "','" + Text.SqlEncode(UBB.FilterXSS(proname.ToString())) + "', '" + Text.SqlEncode(UBB.FilterXSS(protype.ToString())) + "','" + Text.SqlEncode(UBB.FilterXSS(prodesc.ToString())) + "'," + int.Parse(prooldprice.ToString()) + ", " + int.Parse(pronowprice.ToString()) + ",'" + Text.SqlEncode(UBB.FilterXSS(proaddress.ToString())) + "'," + int.Parse(procount.ToString()) + "," + int.Parse(protrasport.ToString()) + ",'" + (propostage_mail == null ? "" : Text.SqlEncode(propostage_mail.ToString())) + "', '" + (propostage_express == null ? "" : Text.SqlEncode(propostage_express.ToString())) + "', '" + (propostage_ems == null ? "" : Text.SqlEncode(propostage_ems.ToString())) + "', '" + Text.SqlEncode(proenddate.ToString()) + "', " + int.Parse(counterid) + ",0 )";
            }
            else
            {
                // A null or empty postage value becomes "0" so int.Parse always has a value. For
                // example, delivery mode "0" with an empty mail fee stores 0.
                string proposmail = (propostage_mail == null || string.Empty == propostage_mail.ToString()) ? "0" : propostage_mail.ToString();
                string posexpress = (propostage_express == null || string.Empty == propostage_express.ToString()) ? "0" : propostage_express.ToString();
                string posems = (propostage_ems == null || string.Empty == propostage_ems.ToString()) ? "0" : propostage_ems.ToString();

                proinsertsql = "insert into " + Fetch.TablePrefix + "product(proimg, proname, protype, prodesc, prooldprice, pronowprice, proaddress, procount, protrasport, propostage_mail, propostage_express, propostage_ems, proenddate, counterid, trapaytype)values('" + Text.SqlEncode(proimg) + "','" + Text.SqlEncode(UBB.FilterXSS(proname.ToString())) + "', '" + Text.SqlEncode(UBB.FilterXSS(protype.ToString())) + "','" + Text.SqlEncode(UBB.FilterXSS(prodesc.ToString())) + "'," + int.Parse(prooldprice.ToString()) + ", " + int.Parse(pronowprice.ToString()) + ",'" + Text.SqlEncode(UBB.FilterXSS(proaddress.ToString())) + "'," + int.Parse(procount.ToString()) + "," + int.Parse(protrasport.ToString()) + "," + int.Parse(proposmail) + ", " + int.Parse(posexpress) + "," + int.Parse(posems) + ", '" + Text.SqlEncode(proenddate.ToString()) + "', " + int.Parse(counterid) + ",0 )";
            }
            // As with the counter, the identity of the new product row comes back from the same
            // batch and feeds the productid code.
            string protemp = conn.GetScalar(proinsertsql + ";SELECT CAST(SCOPE_IDENTITY() AS int)").ToString();
            // productid reuses the same time stamp as the counter code, so within one call the two
            // codes differ only in their trailing row ids.
            conn.Execute("update " + Fetch.TablePrefix + "product set productid='NB-" + Text.SqlEncode(numid) + "-" + Text.SqlEncode(protemp) + "' where id=" + int.Parse(protemp));

        }

        /// <summary>
       /// 柜台方式发帖子收取费用
        /// </summary>
        /// <param name="conn">连接对象</param>  
        /// <param name="topicid">主题ID</param>  
        public void NewPostData(Connection conn, int topicid, User user, System.Web.HttpPostedFile mproimg, object prodesc, object proname, object protype, object prooldprice, object pronowprice, object proaddress, object procount, object protrasport, object proenddate, object propostage_mail, object propostage_express, object propostage_ems, int counterid, Galraria.bbs.Handlers.groupstrategy UserBaseStrategy)
        {
           // NewPostData checks no counter or product descriptions, and its numeric fields use
           // RegExp.IsNumeric instead of IsUnsNumeric.
           if (proname == null)
               {
                UtilityHandler.UserAlert("错误的参数：商品名称 。");
            }

            if (protype == null)
            {
                UtilityHandler.UserAlert("错误的参数：商品类型  。");
            }
            // A positive price is required, in the same short-circuit order as NewData, so
            // int.Parse runs only after IsNumeric passes.
            if (prooldprice == null || (!RegExp.IsNumeric(prooldprice.ToString())) || (int.Parse(prooldprice.ToString()) <= 0))
            {
                UtilityHandler.UserAlert("错误的参数：商品原价。");
            }
            if (pronowprice == null || !RegExp.IsNumeric(pronowprice.ToString()) || (int.Parse(pronowprice.ToString()) <= 0))
            {
                UtilityHandler.UserAlert("错误的参数：商品现价。");
            }
            if (proaddress == null)
            {
                UtilityHandler.UserAlert("错误的参数：商品所在地  。");
            }
            // Quantity must only pass IsNumeric; no lower bound is checked.
            if (procount == null || !RegExp.IsNumeric(procount.ToString()))
            {
                UtilityHandler.UserAlert("错误的参数：商品数量 。");
            }
            if (protrasport == null || !RegExp.IsNumeric(protrasport.ToString()))
            {
                UtilityHandler.UserAlert("错误的参数：物流方式   。");
            }
            // The end date must pass IsDate before the comparison with the current time on the
            // next check.
            if (proenddate == null || !IsDate(proenddate.ToString()))
            {
                UtilityHandler.UserAlert("错误的参数：有效期。");
            }
            if (Article.convene.Det(System.DateTime.Now, proenddate.ToString()))
            {
                UtilityHandler.UserAlert("错误的参数：有效期要晚于发帖时间。");
            }
            // Same postage rule as NewData: the three fees are checked only when the delivery mode
            // is not the string "0".
            if ("0" != protrasport.ToString())
            {
                if (propostage_mail == null || int.Parse(propostage_mail.ToString()) < 0)
                {
                    UtilityHandler.UserAlert("错误的参数：平邮费用。");
                }
                if (propostage_express == null || int.Parse(propostage_express.ToString()) < 0)
                {
                    UtilityHandler.UserAlert("错误的参数：快递费用。");
                }
                if (propostage_ems == null || int.Parse(propostage_ems.ToString()) < 0)
                {
                    UtilityHandler.UserAlert("错误的参数：EMS费用。");
                }
            }
            string proimg = "";
            // Image handling mirrors NewData: an upload must be more than one byte and at most
            // 51200 bytes, use one of four extensions, and be saved as folder + UserID + random
            // six-digit number + extension.
            if (mproimg != null && mproimg.ContentLength > 1)
            {
                proimg = UtilityHandler.CreateAttachFolder();
                if (proimg == string.Empty)
                {
                    UtilityHandler.UserAlert("创建文件夹失败，请到后台将论坛设置中AttachSaveAt选用“固定位置”");
                }

                //目前附件最大设为 50 K
                if (mproimg.ContentLength > (50 * 1024))
                {
                    UtilityHandler.UserAlert("错误的参数：商品图标不能大于 50 K 。");
                }
                //允许上传的文件类型
                string fileExt = mproimg.FileName.Substring(mproimg.FileName.LastIndexOf(".")).ToLower();
                if (fileExt != ".gif" && fileExt != ".jpg" && fileExt != ".jpng" && fileExt != ".bmp")
                {
                    UtilityHandler.UserAlert("错误的参数：图片格式不对，只能上传 .gif , .jpg, .jpng, .bmp 类型的图片。");
                }

                //处理目录
                proimg += user.UserID + new Random().Next(100000, 900000).ToString() + fileExt;
                //上传文件
                mproimg.SaveAs(Fetch.MapPath(Config.uploadfiles + proimg));

            }

            // The topic is flagged with class_label 3, as in NewData.
            conn.Execute("update " + Fetch.TablePrefix + "Topic set class_label=3 where topicid=" + topicid.ToString());
            // Same unpadded time stamp as NewData, used here only for the productid code.
            string numid = System.DateTime.Now.Year.ToString() + System.DateTime.Now.Month.ToString() + System.DateTime.Now.Day.ToString() + System.DateTime.Now.Hour.ToString() + System.DateTime.Now.Minute.ToString() + System.DateTime.Now.Second.ToString()+System.DateTime.Now.Millisecond.ToString();
            UbbCode UBB = new UbbCode();

            // No procounter row is created here; the product is tied to the counterid passed in by
            // the caller.
            string proinsertsql;
            if (conn.Provider == Galraria.Utils.DbProviderEnum.Access)
            {
                // The Access form stores postage as quoted strings and, unlike NewData, also runs
                // the image path, the postage values and the end date through FilterXSS.
                proinsertsql = "insert into " + Fetch.TablePrefix + "product(proimg, proname, protype, prodesc, prooldprice, pronowprice, proaddress, procount, protrasport, propostage_mail, propostage_express, propostage_ems, proenddate, counterid, trapaytype)values('" + Text.SqlEncode(UBB.FilterXSS(proimg)) + "','" + Text.SqlEncode(UBB.FilterXSS(proname.ToString())) + "', '" + Text.SqlEncode(UBB.FilterXSS(protype.ToString())) + "','" + Text.SqlEncode(UBB.FilterXSS(prodesc.ToString())) + "'," + int.Parse(prooldprice.ToString()) + ", " + int.Parse(pronowprice.ToString()) + ",'" + Text.SqlEncode(UBB.FilterXSS(proaddress.ToString())) + "'," + int.Parse(procount.ToString()) + "," + int.Parse(protrasport.ToString()) + ",'" + (propostage_mail == null ? "" : Text.SqlEncode(UBB.FilterXSS(propostage_mail.ToString()))) +"', '"+ (propostage_express == null ? "" : Text.SqlEncode(UBB.FilterXSS(propostage_express.ToString()))) + "', '" + (propostage_ems == null ? "" : Text.SqlEncode(UBB.FilterXSS(propostage_ems.ToString()))) +"', '"+ Text.SqlEncode(UBB.FilterXSS(proenddate.ToString())) +"', "+ counterid.ToString() +",0 )";
            }
            else
            {
                // The non-Access form maps null or empty postage to 0 inline and parses the rest
                // as integers. The end date is only SqlEncoded here, without FilterXSS.
                proinsertsql = "insert into " + Fetch.TablePrefix + "product(proimg, proname, protype, prodesc, prooldprice, pronowprice, proaddress, procount, protrasport, propostage_mail, propostage_express, propostage_ems, proenddate, counterid, trapaytype)values('" + Text.SqlEncode(UBB.FilterXSS(proimg)) + "','" + Text.SqlEncode(UBB.FilterXSS(proname.ToString())) + "', '" + Text.SqlEncode(UBB.FilterXSS(protype.ToString())) + "','" + Text.SqlEncode(UBB.FilterXSS(prodesc.ToString())) + "'," + int.Parse(prooldprice.ToString()) + ", " + int.Parse(pronowprice.ToString()) + ",'" + Text.SqlEncode(UBB.FilterXSS(proaddress.ToString())) + "'," + int.Parse(procount.ToString()) + "," + int.Parse(protrasport.ToString()) + "," + ((propostage_mail == null || ("" == propostage_mail.ToString())) ? 0 : int.Parse(propostage_mail.ToString())) + ", " + ((propostage_express == null || ("" ==propostage_express.ToString()))  ? 0 : int.Parse(propostage_express.ToString())) + ", " + ((propostage_ems == null || ("" == propostage_ems.ToString())) ? 0 : int.Parse(propostage_ems.ToString())) +", '"+ Text.SqlEncode(proenddate.ToString()) +"', "+ int.Parse(counterid.ToString()) +",0 )";
            }
            // Identity of the new product row, returned by the same batch as the insert.
            string protemp = conn.GetScalar(proinsertsql + ";SELECT CAST(SCOPE_IDENTITY() AS int)").ToString();
            //发帖子，计算用户发帖所得积分
            UserHandler.CalculateExtExperience(Kernel.Action.NewTopic, user, conn, UserBaseStrategy);
            // Adds one to the overall topic count and one to today's topic count.
            StatisticHandler.Calculate("Topics", 1);
            StatisticHandler.AddToday("TodayTopics", 1);
            // Removes the cached "Index_BoardList" entry after the statistics have changed.
            Caching.Remove("Index_BoardList");

            // productid is written last, after the experience and statistics updates, as "NB-" +
            // time stamp + "-" + row id.
            conn.Execute("update " + Fetch.TablePrefix + "product set productid='NB-" + Text.SqlEncode(numid) + "-" + int.Parse(protemp) + "' where id=" + int.Parse(protemp));
        }
        /// <summary>
        /// 产品帖子介绍等资料修改
        /// </summary>
        /// <param name="conn">连接对象</param>
        /// <param name="topicid">帖子ID</param>
        /// <param name="user">用户结构</param>
        public void EditData(Connection conn, int topicid, User user, System.Web.HttpPostedFile mproimg, object prodesc, object proname, object protype, object prooldprice, object pronowprice, object proaddress, object procount, object protrasport, object proenddate, object propostage_mail, object propostage_express, object propostage_ems, object productid)
        {
            // Validation matches NewPostData, including IsNumeric for the numbers and the postage
            // rule keyed on delivery mode.
            if (proname == null)
            {
                UtilityHandler.UserAlert("错误的参数：商品名称 。");
            }

            if (protype == null)
            {
                UtilityHandler.UserAlert("错误的参数：商品类型  。");
            }
            if (prooldprice == null || (!RegExp.IsNumeric(prooldprice.ToString())) || (int.Parse(prooldprice.ToString()) <= 0))
            {
                UtilityHandler.UserAlert("错误的参数：商品原价。");
            }
            if (pronowprice == null || !RegExp.IsNumeric(pronowprice.ToString()) || (int.Parse(pronowprice.ToString()) <= 0))
            {
                UtilityHandler.UserAlert("错误的参数：商品现价。");
            }
            if (proaddress == null)
            {
                UtilityHandler.UserAlert("错误的参数：商品所在地  。");
            }
            if (procount == null || !RegExp.IsNumeric(procount.ToString()))
            {
                UtilityHandler.UserAlert("错误的参数：商品数量 。");
            }
            if (protrasport == null || !RegExp.IsNumeric(protrasport.ToString()))
            {
                UtilityHandler.UserAlert("错误的参数：物流方式   。");
            }
            if (proenddate == null || !IsDate(proenddate.ToString()))
            {
                UtilityHandler.UserAlert("错误的参数：有效期。");
            }
            // As on creation, the end date is compared with the current time, here the time of the
            // edit.
            if (Article.convene.Det(System.DateTime.Now, proenddate.ToString()))
            {
                UtilityHandler.UserAlert("错误的参数：有效期要晚于发帖时间。");
            }
            if ("0" != protrasport.ToString())
            {
                if (propostage_mail == null || int.Parse(propostage_mail.ToString()) < 0)
                {
                    UtilityHandler.UserAlert("错误的参数：平邮费用。");
                }
                if (propostage_express == null || int.Parse(propostage_express.ToString()) < 0)
                {
                    UtilityHandler.UserAlert("错误的参数：快递费用。");
                }
                if (propostage_ems == null || int.Parse(propostage_ems.ToString()) < 0)
                {
                    UtilityHandler.UserAlert("错误的参数：EMS费用。");
                }
            }
            
            //正在交易中的商品不能修改商品信息
            var strproimg = conn.GetScalar("select top 1 traingcount from " + Fetch.TablePrefix + "product where id=" + int.Parse(productid.ToString()));
            

            // traingcount for the product row is read first. A null result skips this check, and
            // any value above zero raises the alert about the product being in a trade.
            if (strproimg != null)
            {
                if (int.Parse(strproimg.ToString())>0)
                {
                    UtilityHandler.UserAlert("错误的参数：您当前有商品正在交易中，无法修改当前商品信息。");
                }
            }
           
            UbbCode UBB = new UbbCode();
            // The current image path is read before any upload, so it can be carried over or its
            // file removed.
            var curproimg = conn.GetScalar("select top 1 proimg from " + Fetch.TablePrefix + "product where id=" + int.Parse(productid.ToString()));
            //产品新加图片处理
            string proimg = "";
            // Any non-empty file counts as an upload here, whereas the create methods require more
            // than one byte.
            if (mproimg != null && mproimg.ContentLength > 0)
            {
                proimg = UtilityHandler.CreateAttachFolder();
                if (proimg == string.Empty)
                {
                    UtilityHandler.UserAlert("创建文件夹失败，请到后台将论坛设置中AttachSaveAt选用“固定位置”");
                }

                //目前附件最大设为 50 K
                if (mproimg.ContentLength > (50 * 1024))
                {
                    UtilityHandler.UserAlert("错误的参数：商品图标不能大于 50 K 。");
                }
                //允许上传的文件类型
                string fileExt = mproimg.FileName.Substring(mproimg.FileName.LastIndexOf(".")).ToLower();
                if (fileExt != ".gif" && fileExt != ".jpg" && fileExt != ".jpng" && fileExt != ".bmp")
                {
                    UtilityHandler.UserAlert("错误的参数：图片格式不对，只能上传 .gif , .jpg, .jpng, .bmp 类型的图片。");
                }

                //处理目录
                proimg = proimg + user.UserID + new Random().Next(100000, 900000).ToString() + fileExt;
                //上传文件
                mproimg.SaveAs(Fetch.MapPath(Config.uploadfiles + proimg));
                //判断是否删除原有图片
                if (curproimg != null)
                {
                    // The old image is deleted only after the new file is saved. Any exception
                    // from File.Delete is swallowed, so a missing old file does not stop the
                    // update.
                    try
                    {
                        System.IO.File.Delete(Fetch.MapPath(Config.uploadfiles + curproimg.ToString()));
                    }
                    catch
                    {
                  
                    }

                }
            }
            else
            {
                // With no new upload, the stored path is carried over unchanged into the update.
                proimg = curproimg.ToString();
            }

            // Postage goes in as quoted strings for every provider, and the row is chosen by
            // productid. Text fields are filtered and encoded as in the inserts.
            string tempSQL = "update " + Fetch.TablePrefix + "product set proimg='" + Text.SqlEncode(proimg) + "', proname='" + Text.SqlEncode(UBB.FilterXSS(proname.ToString())) + "', protype='" + Text.SqlEncode(UBB.FilterXSS(protype.ToString())) + "',prodesc='" + Text.SqlEncode(UBB.FilterXSS(prodesc.ToString())) + "', prooldprice=" + int.Parse(prooldprice.ToString()) + ", pronowprice=" + int.Parse(pronowprice.ToString()) + ", proaddress='" + Text.SqlEncode(UBB.FilterXSS(proaddress.ToString())) + "', procount=" + int.Parse(procount.ToString()) + ", protrasport=" + int.Parse(protrasport.ToString()) + ", propostage_mail='" + (propostage_mail == null ? "" : Text.SqlEncode(UBB.FilterXSS(propostage_mail.ToString()))) + "', propostage_express='" + (propostage_express == null ? "" : Text.SqlEncode(UBB.FilterXSS(propostage_express.ToString()))) + "', propostage_ems='" + (propostage_ems == null ? "" : Text.SqlEncode(UBB.FilterXSS(propostage_ems.ToString()))) + "', proenddate='" + Text.SqlEncode(UBB.FilterXSS(proenddate.ToString())) + "' where id=" + int.Parse(productid.ToString());
            conn.Execute(tempSQL);
        }

        /// <summary>
        /// 柜台资料修改
        /// </summary>
        /// <param name="conn">连接对象</param>
        /// <param name="topicid">帖子ID</param>
        /// <param name="user">用户结构</param>
        /// <param name="counterdesc">柜台介绍</param>
        /// <param name="productdesc">产品描述</param>
        public void EditCounterData(Connection conn, int topicid, User user, object counterdesc, object productdesc)
        {
            // Only null is rejected, so an empty description passes and is written as an empty
            // string.
            if (counterdesc == null)
            {
                UtilityHandler.UserAlert("错误的参数：柜台介绍 。");
            }
            if (productdesc == null)
            {
                UtilityHandler.UserAlert("错误的参数：商品介绍。");
            }
           
            UbbCode UBB = new UbbCode();
           
            // The row is chosen by topicid, not by a counter id, so every procounter row with that
            // topicid gets both descriptions.
            string tempSQL = "update " + Fetch.TablePrefix + "procounter set productdesc='" + Text.SqlEncode(UBB.FilterXSS(productdesc.ToString())) + "', counterdesc='" + Text.SqlEncode(UBB.FilterXSS(counterdesc.ToString())) + "' where topicid=" + topicid;
            conn.Execute(tempSQL);
        }

       }
   }
}
