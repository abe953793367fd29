<%@ WebService Language="C#" CodeBehind="WSPotwierdzanie.asmx.cs" Class="SelroTro.ProfiBiznesWS.WSPotwierdzanie" %>
