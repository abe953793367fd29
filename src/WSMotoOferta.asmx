<%@ WebService Language="C#" CodeBehind="WSMotoOferta.asmx.cs" Class="SelroTro.ProfiBiznesWS.WSMotoOferta" %>
