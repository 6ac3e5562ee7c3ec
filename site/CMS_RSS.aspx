<%@ Page Language="C#" ContentType="text/xml" EnableViewState="false" %><cms:RSSOutputControl ID="feed" runat="server" />
