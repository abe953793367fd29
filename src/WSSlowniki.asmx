<%@ WebService Language="C#" CodeBehind="WSSlowniki.asmx.cs" Class="SelroTro.ProfiBiznesWS.WSSlowniki" %>
