<%@ Application Language="C#" Inherits="CalneLix.Global" %>
