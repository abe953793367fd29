<%@ WebService Language="C#" CodeBehind="WSUprawnienia.asmx.cs" Class="SelroTro.ProfiBiznesWS.WSUprawnienia" %>
