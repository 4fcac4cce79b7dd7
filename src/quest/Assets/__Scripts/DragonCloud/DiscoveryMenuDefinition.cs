/*
 * Data for the discovery modal dialog: the object definition to show and which menu variant to
 * open.
 */
using BrataRen.MergeDragons.UI;

public class DiscoveryMenuDefinition : ModalDialogDefinition
{
	public MatchObjectDefinition Definition;
	public DiscoveryMenuTypeID Type;

	public DiscoveryMenuDefinition(MatchObjectDefinition definition, DiscoveryMenuTypeID type)
		: base("ModalDiscovery")
	{
		Definition = definition;
		Type = type;
	}
	
}
