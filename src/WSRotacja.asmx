<%@ WebService Language="C#" CodeBehind="WSRotacja.asmx.cs" Class="SelroTro.ProfiBiznesWS.WSRotacja" %>
