<%@ WebService Language="C#" CodeBehind="WSKasa.asmx.cs" Class="SelroTro.ProfiBiznesWS.WSKasa" %>
