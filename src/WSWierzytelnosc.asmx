<%@ WebService Language="C#" CodeBehind="WSWierzytelnosc.asmx.cs" Class="SelroTro.ProfiBiznesWS.WSWierzytelnosc" %>
