/*
 * Turns a JpkRoot into XML bytes. The Identyfikator and Adres types are placed in the root's Etd
 * namespace and everything else in its Ns namespace, written with the tns and etd prefixes.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace ProfiBiznesRynkowy.Integrations.Jpk.Definitions.Xml
{
    /// <summary>Plik JPK jako bajty XML (UTF-8) w przestrzeniach jego wersji.</summary>
    public class JpkXmlSerializer
    {
        /// <summary>Null, gdy nie ma pliku (np. nieznana wersja).</summary>
        public byte[] Serialize(object jpk)
        {
            // Null, or any object that is not a JpkRoot, gives null instead of an exception.
            if (!(jpk is JpkRoot r))
                return null;
            var o = new XmlAttributeOverrides();
            foreach (Type t in new[] { typeof(Identyfikator), typeof(Adres) })
                o.Add(t, new XmlAttributes { XmlType = new XmlTypeAttribute { Namespace = r.Etd } });
            var ns = new XmlSerializerNamespaces();
            ns.Add("tns", r.Ns);
            ns.Add("etd", r.Etd);
            using (var m = new MemoryStream())
            {
                // The serializer is built on each call because its overrides and default namespace
                // come from this root.
                new XmlSerializer(r.GetType(), o, null, null, r.Ns).Serialize(m, r, ns);
                return m.ToArray();
            }
        }
    }
}
