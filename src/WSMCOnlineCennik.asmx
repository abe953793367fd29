<%@ WebService Language="C#" CodeBehind="WSMCOnlineCennik.cs" Class="SelroTro.ProfiBiznesWS.WSMCOnlineCennik" %>
