<%@ WebService Language="C#" CodeBehind="WSReklamacje.cs" Class="SelroTro.ProfiBiznesWS.WSReklamacje" %>
