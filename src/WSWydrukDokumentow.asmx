<%@ WebService Language="C#" CodeBehind="WSWydrukDokumentow.asmx.cs" Class="SelroTro.ProfiBiznesWS.WSWydrukDokumentow" %>
