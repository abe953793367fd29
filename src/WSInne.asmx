<%@ WebService Language="C#" CodeBehind="WSInne.asmx.cs" Class="SelroTro.ProfiBiznesWS.WSInne" %>
