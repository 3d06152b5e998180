<%@ Page Language="C#" Inherits="Common.AbstractSubPage" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        new IXRANOR.PhnoeAppointmentRegister.BDutyAffirm(this);
    }
</script>
