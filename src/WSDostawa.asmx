<%@ WebService Language="C#" CodeBehind="WSDostawa.asmx.cs" Class="SelroTro.ProfiBiznesWS.WSDostawa" %>
