<%@ Page Language="C#" Inherits="CalneLix.CMSBasePage" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title></title>
</head>
<body>
    <form id="mainForm" runat="server">
        <cms:ListMenu ID="topMenu" runat="server" MenuDepth="0" />
        <cms:ContentControl ID="content" runat="server" />
        <cms:GuestBookControl ID="guestBook" runat="server" />
    </form>
</body>
</html>
