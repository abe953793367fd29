<%@ WebService Language="C#" CodeBehind="WSKontrahent.asmx.cs" Class="SelroTro.ProfiBiznesWS.WSKontrahent" %>
