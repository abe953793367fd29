<%@ WebService Language="C#" CodeBehind="WSProfiKomis.cs" Class="SelroTro.ProfiBiznesWS.WSProfiKomis" %>
