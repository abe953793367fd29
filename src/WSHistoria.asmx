<%@ WebService Language="C#" CodeBehind="WSHistoria.asmx.cs" Class="SelroTro.ProfiBiznesWS.WSHistoria" %>
