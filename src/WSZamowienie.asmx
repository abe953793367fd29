<%@ WebService Language="C#" CodeBehind="WSZamowienie.asmx.cs" Class="SelroTro.ProfiBiznesWS.WSZamowienie" %>
