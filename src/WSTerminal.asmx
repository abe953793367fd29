<%@ WebService Language="C#" CodeBehind="WSTerminal.cs" Class="SelroTro.ProfiBiznesWS.WSTerminal" %>
