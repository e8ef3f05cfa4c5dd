/*
 * Loads one of two XML narrative resources and returns the text of the child elements under a
 * named Event node. The Event is found either by a full id or by an id built from a level tag, a
 * side or cine prefix and an event number.
 */
using UnityEngine; using System.Collections; using System.Collections.Generic; using System.Linq; using System.Xml.Linq;

public class LoadNarrative : MonoBehaviour
{
	TextAsset Narrative;
	public bool mainNarrative = true;
	public string fileName = "NarrativeScript";

	void Awake ()
	{
		// The inspector fileName is overwritten here, so only mainNarrative chooses the resource.
		if (mainNarrative)
		{
			fileName = "NarrativeScript";
		}
		else
		{
			fileName = "BootCampNarrativeScript";
		}

		Narrative = Resources.Load (fileName) as TextAsset;
	}

	public List <string> Lines (string levelTag, string SideOrCine, int eventNum)
	{
		// For example, Lines("Lab", "Side", 2) queries the id "LabSideNarrativeEvent2".
		string narrativeTag = SideOrCine + "Narrative";
		string eventTag = "Event" + eventNum;
		string query = levelTag + narrativeTag + eventTag;

		List <string> words = GrabQuery (query);

		return words;
	}

	public List <string> Lines(string specificNodeId)
	{
		List <string> words = GrabQuery (specificNodeId);

		return words;
	}

	List<string> GrabQuery (string query)
	{
		XDocument doc = XDocument.Parse (Narrative.text);

		IEnumerable<XElement> eventQuery =
			from newNode in doc.Descendants ()
				where newNode.Name == "Event" && newNode.Attribute ("id").Value == query 
					select newNode;

        List<string> nodes = new List<string>();

        XElement quote = eventQuery.FirstOrDefault ();
        if (quote != null)
        {
            IEnumerable<XElement> data = quote.Elements();
            foreach (XElement node in data)
            {
                nodes.Add(node.Value);
            }
        }
        else
        {
            // A missing id logs a warning and returns an empty list rather than null.
            Debug.LogWarning("Lamplight Warning: No narrative node exists with that name '" + query + "", gameObject);
        }

		return nodes;
	}
}
