<%@ WebService Language="C#" CodeBehind="WSUzytkownik.asmx.cs" Class="SelroTro.ProfiBiznesWS.WSUzytkownik" %>
