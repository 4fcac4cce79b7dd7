/*
 * A serializable name/value pair whose ToString prints both fields with labels, as "aliasName: x,
 * aliasValue: y".
 */
using System;
using UnityEngine;

[System.Serializable]
public class DeveloperConsoleAlias
{
	public string aliasName = string.Empty;
	public string aliasValue = string.Empty;
	
	public override string ToString()
	{
		return String.Format("{0}: {1}, {2}: {3}", "aliasName", aliasName, "aliasValue", aliasValue);
	}
}
