<%@ WebService Language="C#" CodeBehind="WSKomis.cs" Class="SelroTro.ProfiBiznesWS.WSKomis" %>
