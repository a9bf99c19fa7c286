<%@ Page Language="C#" %>
<%@ Register TagPrefix="tao" Namespace="Garvorix.WebParts.TargetAndObjectives.TargetAndObjectivesWebPart" Assembly="Garvorix.WebParts.TargetAndObjectives" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Targets and objectives</title>
</head>
<body>
    <form id="form1" runat="server">
        <tao:TargetAndObjectivesWebPart ID="TargetAndObjectivesWebPart1" runat="server" />
    </form>
</body>
</html>
