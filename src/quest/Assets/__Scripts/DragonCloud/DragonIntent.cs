/*
 * Remembers a dragon's target and action, and reports whether objects of that target's definition
 * still exist for the action.
 */
using UnityEngine;

public class DragonIntent 
{
	public DrawnObject Target;
	public MatchObjectDefinition TargetDef;
	public MonsterStateID ActionType;

	public void Set(DrawnObject target, MonsterStateID actionType)
	{
		Target = target;
        // Target must be non-null here.
        TargetDef = Target.Definition;
		ActionType = actionType;
	}

	public bool ItemsAvailableForIntent(MonsterStateID type)
	{
		if (!Game.InAHomeArea)
			return false;

		if (type != ActionType)
			return false;

		if (TargetDef == null)
			return false;

		return DrawnObject.DrawnObjectLists.ContainsKey(TargetDef);
	}
}
