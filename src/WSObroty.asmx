<%@ WebService Language="C#" CodeBehind="WSObroty.asmx.cs" Class="SelroTro.ProfiBiznesWS.WSObroty" %>
