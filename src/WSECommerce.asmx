<%@ WebService Language="C#" CodeBehind="WSECommerce.asmx.cs" Class="SelroTro.ProfiBiznesWS.WSECommerce" %>
