<%@ Page Language="C#" Inherits="Common.AbstractSubPage" %>
<script runat="server">
    // 预约列表导出：查询串同预约查询（register_Id、idCard、dt1、dt2、deptId、docId、typ、timeType、PatTelephone、PatIdCard、
    // appointmentType、Operator、PatName、PatCardCode），应答为制表符分隔、首行列名的Excel文本
    protected void Page_Load(object sender, EventArgs e)
    {
        System.Data.DataTable table = new IXRANOR.BAppointmentPatInfo(this).GetAppointmentPatInfoForExcel();
        System.Text.StringBuilder text = new System.Text.StringBuilder();
        foreach (System.Data.DataColumn column in table.Columns)
        {
            text.Append(column.ColumnName).Append(column.Ordinal == table.Columns.Count - 1 ? "\r\n" : "\t");
        }
        foreach (System.Data.DataRow row in table.Rows)
        {
            text.Append(string.Join("\t", row.ItemArray)).Append("\r\n");
        }
        Response.ContentType = "application/vnd.ms-excel";
        Response.ContentEncoding = System.Text.Encoding.UTF8;
        Response.AddHeader("Content-Disposition", "attachment; filename=appointments.xls");
        Response.Write(text.ToString());
    }
</script>
