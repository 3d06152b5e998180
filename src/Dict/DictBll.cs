/*
 * Builds HTML fragments for form controls from dictionary data. Sex options and sex buttons come
 * from the sex dictionary through DictBLL, and doctor-class options come from
 * AppointmentDocInfoBll. Each method returns its markup as a string for the caller to place in a
 * page.
 */
using System.Linq;
using System.Text;
using ZYARSDAL.DICT;
using ZYARSDAL.PRV;
using ZYUtilTools;
using System.Data;
using ZYARSDAL;
using Common;
using ZYARSDAL.ARS;
using ZyArsEncryption.Encryption;

namespace IXRANOR.Dict
{
    public class DictBll:AbstractBLL
    {
        public DictBll(HISDataObj hisDataObj)
            : base(hisDataObj){ }


        public DictBll(ITransfer transfer, HISDataObj hisDataObj)
            : base(transfer, hisDataObj){ }

        /// <summary>
        /// 获取性别的下拉列表
        /// </summary>
        /// <returns></returns>
        public string GetSexHtml()
        {
            DictBLL dictBLL = new DictBLL(this.hisDataObj);
            IDictDAL dictDAL = dictBLL.GetDict(HisDictType.STDT_SEX);

            // An empty string is passed as the input filter. Each row supplies SEX_ID as the
            // option value and SEX_NAME as its text.
            DataSet ds = dictDAL.SelectDictsByInputWithThreeCols("");

            StringBuilder sbHtml = new StringBuilder();
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                sbHtml.Append("<option value = '" + dr["SEX_ID"] + "'>" + dr["SEX_NAME"] + "</option>");
            }
            return sbHtml.ToString();
        }



        /// <summary>
        /// 获取性别的单选按钮
        /// </summary>
        /// <returns></returns>
        public string GetSexRadioButtonHtml(string radioButtonName)
        {
            DictBLL dictBLL = new DictBLL(this.hisDataObj);
            IDictDAL dictDAL = dictBLL.GetDict(HisDictType.STDT_SEX);


            DataSet ds = dictDAL.SelectDictsByInputWithThreeCols("");

            StringBuilder sbHtml = new StringBuilder();
            sbHtml.Append("<div class='btn-group'>");
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                string SEX_NAME = dr["SEX_NAME"].ToString();
                // Only rows named 男 or 女 become buttons, and any other sex entry is left out.
                if (SEX_NAME == "男" || SEX_NAME == "女")
                {
                    // The "radioSexWithCard" group uses the fixed values "men" and "women". Every
                    // other group carries the SEX_ID encoded with ArsPostEncryption.Encode.
                    if (radioButtonName == "radioSexWithCard")//注册界面
                    {
                        if (SEX_NAME == "男")
                        {
                            sbHtml.Append("<span class='btn' name='" + radioButtonName + "' value='men' >" + SEX_NAME + "</span>");
                        }
                        else
                        {
                            sbHtml.Append("<span class='btn' name='" + radioButtonName + "' value='women' >" + SEX_NAME + "</span>");
                        }
                    }
                    else
                    {
                        sbHtml.Append("<span class='btn' name='" + radioButtonName + "' value='" + ArsPostEncryption.Encode(dr["SEX_ID"].ToString()) + "' >" + SEX_NAME + "</span>");
                    }
                }
            }
            sbHtml.Append("</div>");
            return sbHtml.ToString();
        }

        /// <summary>
        /// 获取医生级别的下拉列表
        /// </summary>
        /// <returns></returns>
        public string GetDocClassHtml()
        {
            string flag = ConfigARS.GetConfigValueForValue("AppointmentConfig", "SyncHisDocForPTD");
            // A blank "SyncHisDocForPTD" setting is treated as "0" before it is passed to
            // SelectDocTypeInfo.
            flag = flag == "" ? "0" : flag;
            // The list always starts with an empty option valued 0, so a null table yields just
            // that option.
            string strHtml = "<option value ='0'></option>";

            AppointmentDocInfoBll bll = new AppointmentDocInfoBll(hisDataObj);
            DataTable dt = bll.SelectDocTypeInfo("", flag);
            if (null != dt)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    // Columns are read by position: the first gives the option value and the
                    // second its text.
                    strHtml += "<option value ='" + dr[0].ToString() + "'>" + dr[1].ToString() + "</option>";
                }
            }

            return strHtml;
        }
    }
}
