<%@ Application Codebehind="Global.asax.cs" Inherits="SelroTro.ProfiBiznesWS.Global" Language="C#" %>
