<%@ Page Language="C#" Inherits="CalneLix.CMSBasePage" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title></title>
</head>
<body>
    <form id="mainForm" runat="server">
        <cms:SearchControl ID="search" runat="server" />
        <cms:RSSLinkControl ID="newsFeed" runat="server" ListId="1" Title="News feed" />
        <cms:ListMenu ID="topMenu" runat="server" MenuDepth="0" />
        <cms:ListMenu ID="subMenu" runat="server" MenuDepth="1" Orientation="Vertical" />
        <cms:TreeListMenu ID="treeMenu" runat="server" />
        <cmsx:Ex_Menu ID="exMenu" runat="server" />
        <cms:BreadcrumbControl ID="breadcrumb" runat="server" DividerString=" &gt; " />
        <cms:ContentControl ID="content" runat="server" />
        <cms:PageChildren ID="children" runat="server" />
        <cms:ItemListControl ID="news" runat="server" ListId="1" NoItemsMessage="No news yet." />
        <cms:SiteMapControl ID="siteMap" runat="server" />
        <cms:ContentControl ID="footer" runat="server" SectionId="1" />
    </form>
</body>
</html>
