<%@ WebService Language="C#" CodeBehind="WSRemanent.asmx.cs" Class="SelroTro.ProfiBiznesWS.WSRemanent" %>
