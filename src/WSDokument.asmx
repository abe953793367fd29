<%@ WebService Language="C#" CodeBehind="WSDokument.asmx.cs" Class="SelroTro.ProfiBiznesWS.WSDokument" %>
