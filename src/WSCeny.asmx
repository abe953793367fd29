<%@ WebService Language="C#" CodeBehind="WSCeny.asmx.cs" Class="SelroTro.ProfiBiznesWS.WSCeny" %>
