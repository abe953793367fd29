/*
 * XML-serializable wrapper whose root element is GetDocumentsHeadersResponse, carrying a list of
 * document headers from the Prints DTOs.
 */
using Prints.DTO;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SelroTro.ProfiBiznesWS.Responses
{
    [Serializable]
    [XmlRoot(ElementName = "GetDocumentsHeadersResponse")]
    public class GetDocumentsHeadersResponse
    {
        public List<DocumentHeader> DocumentsHeaders { get; set; }
    }
}
