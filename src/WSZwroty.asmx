<%@ WebService Language="C#" CodeBehind="WSZwroty.asmx.cs" Class="SelroTro.ProfiBiznesWS.WSZwroty" %>
