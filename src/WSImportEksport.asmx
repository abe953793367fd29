<%@ WebService Language="C#" CodeBehind="WSImportEksport.cs" Class="SelroTro.ProfiBiznesWS.WSImportEksport" %>
