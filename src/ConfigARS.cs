/*
 * Static pass-through helpers that create a new ArsConfigDALMSSQL for each call and return either
 * a configuration value, found by config name and node name, or the current date and time the data
 * layer reports.
 */
using System;
using ZYUtilTools;
using System.Web;
using ZYARSDAL.ARS_CONFIG;
namespace IXRANOR
{
    public class ConfigARS
    {
        public static string GetConfigValueForValue(string configName, string nodeName)
        {
            ArsConfigDALMSSQL dal = new ArsConfigDALMSSQL();
            string val = dal.GetConfigValueForValue(configName, nodeName);
            return val;
        }
        public static DateTime GetDateTimeNow()
        {
            ArsConfigDALMSSQL dal = new ArsConfigDALMSSQL();
            DateTime val = dal.GetDateTimeNow();
            return val;
        }
    }
}
