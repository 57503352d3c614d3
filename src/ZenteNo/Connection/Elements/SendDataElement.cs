/*
 * Bundles an email with proposed locations and serializes the public fields to JSON through
 * LitJson. The bundle counts as non-empty when the email has text or at least one location exists,
 * so after Clear it is empty.
 */
using System;
using System.Collections.Generic;
using LitJson;

namespace ZenteNo.Connection.Elements
{
    [Serializable]
    public class SendDataElement
    {
        public string Email;
        public List<ProposedLocationElement> ProposedLocations;
        
        public SendDataElement()
        {
            ProposedLocations = new List<ProposedLocationElement>();
        }

        public void AddProposedPlace(ProposedLocationElement element)
        {
            ProposedLocations.Add(element);
        }
        
        public bool IsEmpty()
        {
            return (!IsNotEmpty());
        }

        public bool IsNotEmpty()
        {
            return (!string.IsNullOrEmpty(Email) || (ProposedLocations.Count > 0));
        }
        
        public void Clear()
        {
            Email = string.Empty;
            ProposedLocations.Clear();
        }

        public string ToJson()
        {
            return JsonMapper.ToJson(this);
        }
    }
}
