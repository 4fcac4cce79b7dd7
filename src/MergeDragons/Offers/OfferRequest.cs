/*
 * Holds an experiment ID with a dictionary of attributes for an offer lookup.
 */
using System.Collections.Generic;

namespace BrataRen.MergeDragons
{
public class OfferRequest{
    public string experimentID;
    public Dictionary<string, object> attributes;

    public OfferRequest(string experimentID, Dictionary<string, object> attributes) {
        this.experimentID = experimentID;
        this.attributes = attributes;
    }
}
}
