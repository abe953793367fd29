<%@ WebService Language="C#" CodeBehind="WSGenerowanieOferty.asmx.cs" Class="SelroTro.ProfiBiznesWS.WSGenerowanieOferty" %>
