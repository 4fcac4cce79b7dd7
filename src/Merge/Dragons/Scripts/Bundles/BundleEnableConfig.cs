/*
 * Describes when and how a bundle appears: the action taken on enable, the rule type, and a stat
 * key with its trigger value, stored boxed as object.
 */
using UnityEngine;

namespace BrataRen.MergeDragons
{
	public class BundleEnableConfig
	{
		public BundleEnableAction EnableAction {get; private set;}
		public BundleEnableRuleType EnableRuleType {get; private set;}
		public string StatKey {get; private set;}
		public object StatValue {get; private set;}

		public BundleEnableConfig(BundleEnableAction i_enableAction, BundleEnableRuleType i_enableRule, string i_statKey, object i_statValue)
		{
			EnableAction = i_enableAction;
			EnableRuleType = i_enableRule;
			StatKey = i_statKey;
			StatValue = i_statValue;
		}
	}
}
