<%@ WebService Language="C#" CodeBehind="WSModuly.cs" Class="SelroTro.ProfiBiznesWS.WSModuly" %>
