<%@ WebService Language="C#" CodeBehind="WSEnova.asmx.cs" Class="SelroTro.ProfiBiznesWS.WSEnova" %>
