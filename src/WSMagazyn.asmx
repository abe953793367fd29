<%@ WebService Language="C#" CodeBehind="WSMagazyn.asmx.cs" Class="SelroTro.ProfiBiznesWS.WSMagazyn" %>
