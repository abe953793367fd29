<%@ WebService Language="C#" CodeBehind="WSTrasyDostawy.asmx.cs" Class="SelroTro.ProfiBiznesWS.WSTrasyDostawy" %>
