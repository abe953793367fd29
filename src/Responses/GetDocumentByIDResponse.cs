/*
 * XML-serializable wrapper returning one Prints document under the root element
 * GetDocumentByIDResponse.
 */
using Prints.DTO;
using System;
using System.Xml.Serialization;


namespace SelroTro.ProfiBiznesWS.Responses
{
    [Serializable]
    [XmlRoot(ElementName = "GetDocumentByIDResponse")]  
    public class GetDocumentByIDResponse
    {

        public Document Document { get; set; }


    }
}
