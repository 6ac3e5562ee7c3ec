<%@ Page Language="C#" %>
<%@ Import Namespace="CalneLix.Internals" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Search results</title>
</head>
<body>
    <h1>Search results</h1>
<%
    string searchString = Convert.ToString(Session["SearchString"]);
    int found = 0;
%>
    <ul id="search-results">
<% foreach (PageDefinition page in PageManager.Instance)
   {
       if (searchString != string.Empty && (page.Title.IndexOf(searchString, StringComparison.OrdinalIgnoreCase) >= 0 || page.Contents.IndexOf(searchString, StringComparison.OrdinalIgnoreCase) >= 0))
       {
           found++; %>
        <li><a href="<%= CMSGlobalSettings.FriendlyURL ? page.FriendlyFileName : ResolveUrl("~/" + page.Template + ".aspx?id=" + page.ID) %>"><%= Server.HtmlEncode(page.Title) %></a></li>
<%     }
   } %>
    </ul>
<% if (found == 0) { %>
    <p class="no-search-results">No page matches "<%= Server.HtmlEncode(searchString) %>".</p>
<% } %>
</body>
</html>
