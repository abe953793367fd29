<%@ WebService Language="C#" CodeBehind="WSKontrolaWydruku.cs" Class="SelroTro.ProfiBiznesWS.WSKontrolaWydruku" %>
