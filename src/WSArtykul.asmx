<%@ WebService Language="C#" CodeBehind="WSArtykul.cs" Class="SelroTro.ProfiBiznesWS.WSArtykul" %>
