<%@ WebService Language="C#" CodeBehind="WSKontrahentTrasa.asmx.cs" Class="SelroTro.ProfiBiznesWS.WSKontrahentTrasa" %>
