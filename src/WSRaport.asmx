<%@ WebService Language="C#" CodeBehind="WSRaport.cs" Class="SelroTro.ProfiBiznesWS.WSRaport" %>
