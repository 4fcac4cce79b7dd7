/*
 * Keeps a map from string keys to integer increments and converts it to a keyed sync object and to
 * a versioned binary stream. Export nests the map as an inner sync object under one key, and
 * Import rebuilds a new dictionary from that inner object's keys. Write emits the format number, a
 * count, then key/value pairs, and Read checks the format before reading the same sequence back.
 */
using System.Collections.Generic;
using BrataRen.MergeDragons;

public class SaveData_PermaCostIncs : ISyncObject
{
	public const int Format = 1;

	public UberDictionary<string, int> PermaIncrements;

	public SaveData_PermaCostIncs()
	{
	}

	public SaveData_PermaCostIncs(GGBinaryReader r)
	{
		Read(r);
	}

	public SaveData_PermaCostIncs(SyncData_PermaCostIncs syncData)
	{
		Import(syncData);
	}

	public GGSyncObject Export()
	{
		var result = new SyncData_PermaCostIncs();

		// When the map is null, no entry is set, so a later Import of the result leaves
		// PermaIncrements unchanged rather than emptying it.
		if (PermaIncrements != null)
		{
			GGSyncObject inner = new GGSyncObject();
			foreach (KeyValuePair<string, int> pair in PermaIncrements)
			{
				inner.SetValue(pair.Key, pair.Value);
			}
			result.SetValue((int)SyncData_PermaCostIncs.Keys.PermaIncrements, inner);
		}
		return result;
	}

	public void Import(GGSyncObject syncData)
	{
		// PermaIncrements
		GGSyncObject inner;
		if (syncData.TryGetSyncObject((int)SyncData_PermaCostIncs.Keys.PermaIncrements, out inner))
		{
			PermaIncrements = new UberDictionary<string, int>("PermaIncrements for SaveData", "SaveData_PermaCostIncs.cs");
			foreach ( string key in inner.GetKeys())
			{
				PermaIncrements.Add(key, inner.GetInt(key));
			}
		}
	}

	public void Write(GGBinaryWriter w)
	{
		w.Write(Format);

		// A null map is written as count 0, which Read turns back into an empty dictionary, not
		// null.
		w.Write(PermaIncrements != null ? PermaIncrements.Count : 0);
		if (PermaIncrements != null)
		foreach (string key in PermaIncrements.Keys)
		{
			w.Write(key);
			w.Write(PermaIncrements[key]);
		}
	}

	public void Read(GGBinaryReader r)
	{
		int format = r.Read<int>();
		// Any stored format of 1 or above is accepted. Below that, nothing past the format int is
		// read and the error message is shown.
		if (format >= Format)
		{
			PermaIncrements = new UberDictionary<string, int>("PermaIncrements for SaveData", "SaveData_PermaCostIncs.cs");
			int count = r.Read<int>();
			for (int i = 0; i < count; i++)
			{
				string key = r.Read<string>();
				int value = r.Read<int>();
				PermaIncrements.Add(key, value);
			}
		}
		else
		{
			GuiManager.ErrorMessage(string.Concat("Unsupported save format (", format, ") when loading: ", this));
		}
	}
}
