/*
 * Declares two string-returning table builders over department, doctor and date range; only the
 * first takes an appointment type.
 */
using ZYUtilTools;

namespace IXRANOR
{
    public interface DocSchedule
    { 
         string DocScheduleTableCreator(string deptId,string docId, string strDate, string endDate,HISDataObj hisDataObj,int appointmentType);
         string DocFakeTableCreator(string deptId, string docId, string strDate, string endDate, HISDataObj hisDataObj);
    }
}
