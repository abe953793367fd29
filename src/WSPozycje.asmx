<%@ WebService Language="C#" CodeBehind="WSPozycje.asmx.cs" Class="SelroTro.ProfiBiznesWS.WSPozycje" %>
