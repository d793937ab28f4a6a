<%@ Application Language="C#" Inherits="SolraDex.ezWeb.Controller.ezWebApplication" %>
