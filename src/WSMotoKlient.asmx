<%@ WebService Language="C#" CodeBehind="WSMotoKlient.cs" Class="SelroTro.ProfiBiznesWS.WSMotoKlient" %>
