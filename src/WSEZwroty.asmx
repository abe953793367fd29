<%@ WebService Language="C#" CodeBehind="WSEZwroty.asmx.cs" Class="SelroTro.ProfiBiznesWS.WSEZwroty" %>
