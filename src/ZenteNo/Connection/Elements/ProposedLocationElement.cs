/*
 * Serializable record of a proposed location and the proposer's contact. It is built empty or from
 * form data by field name; a missing key yields null, because NameValueCollection.Get returns null
 * for absent keys.
 */
using System;
using System.Collections.Specialized;

namespace ZenteNo.Connection.Elements
{
    [Serializable]
    public class ProposedLocationElement
    {
        public string Name;
        public string Email;

        public string LocationCountry;
        public string LocationCity;
        public string LocationAddress;

        public string LocationName;
        public string LocationDescription;

        public ProposedLocationElement()
        {
            
        }
        
        public ProposedLocationElement(NameValueCollection formData)
        {
            Name = formData.Get("Name");
            Email = formData.Get("Email");

            LocationCountry = formData.Get("LocationCountry");
            LocationCity = formData.Get("LocationCity");
            LocationAddress = formData.Get("LocationAddress");

            LocationName = formData.Get("LocationName");
            LocationDescription = formData.Get("LocationDescription");
        }
    }
}
