<%@ Application Codebehind="Global.asax.cs" Inherits="TechSite.Global" Language="C#" %>
