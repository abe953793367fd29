<%@ WebService Language="C#" CodeBehind="WSSprzedaz.cs" Class="SelroTro.ProfiBiznesWS.WSSprzedaz" %>
