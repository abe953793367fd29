/*
 * Generic XML-serializable result with a success flag, a status word, an optional message and an
 * optional payload; the two factory methods build the common success and error cases.
 */
using SelroTro.MotoCls.Models.Contractor;
using System.Xml.Serialization;
using System;

namespace SelroTro.ProfiBiznesWS.Responses 
{
    /// <summary>
    /// Because DataObject is declared as object, XmlInclude lets XmlSerializer write it when it
    /// holds the MotoCls Contractor type.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(Contractor))]
    public class Response
    {
        public bool Success { get; set; }
        public string Status { get; set; }
        public string Message { get; set; }
        public object DataObject { get; set; }

        /// <summary>
        /// XmlSerializer requires a public parameterless constructor.
        /// </summary>
        public Response(){}

        public Response(bool success, string status, string message = null, object dataObject = null)
        {
            Success = success;
            Status = status;
            Message = message;
            DataObject = dataObject;
        }

        public static Response GetSuccessResponse()
        {
            return new Response(true, "SUCCESS", null);
        }
        
        /// <summary>
        /// Status is always "ERROR" and the payload null here, so callers read the reason from
        /// Message.
        /// </summary>
        public static Response GetFailResponse(string message)
        {
            return new Response(false, "ERROR", message, null);
        }
    }
}
