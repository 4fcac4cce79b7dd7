/*
 * Reads the shouts data sheet into per-category lists of localization keys and turns a category
 * into a speech bubble above a drawn object. LoadShouts must run first; GetShout then picks a
 * random key of that category, localizes it and wraps it in quotes, and Shout hands that text to
 * FloatingText at the object's top center.
 */
using System.Collections.Generic;


public static class Shouts {

    const string k_DataResourceFileName = "_Data_Shouts";

    const string k_DataTabName = "Shouts";


    public static UberDictionary<ShoutCategoryID, List<string>> ShoutSets = new UberDictionary<ShoutCategoryID, List<string>>( "ShoutSets", "Shouts.cs" );



    public static void LoadShouts () {
        LoadSheet();
    }







    static void AddShout ( ExcelRow row ) {
        ShoutCategoryID cat  = row["Category"].Enum<ShoutCategoryID>();
        string        shout  = (string)row["Loc Key"];

        // The first row of a category creates its list and later rows append to it, so a repeated
        // key stays in the list and is picked more often.
        if ( !ShoutSets.ContainsKey( cat ) ) {
            ShoutSets.Add( cat, new List<string>() );
        }

        ShoutSets[cat].Add( shout );
    }



    public static string GetShout ( ShoutCategoryID category ) {
        if ( !ShoutSets.ContainsKey( category ) ) {
            GuiManager.ErrorMessage( "No shout exists of category: " + category );
            // The empty string is the failure signal that the category overload of Shout checks
            // before drawing anything.
            return string.Empty;
        }

        string shout = I2.Loc.ScriptLocalization.Get( Globals.RandomElement( ShoutSets[category] ) );

        return "\"" + shout + "\"";
    }




    public static void Shout ( ShoutCategoryID category, ShoutPrefabID prefabID, DrawnObject aboveObject ) {
        string shout = GetShout( category );
        if ( shout == string.Empty ) return;

        Shout( shout, prefabID, aboveObject );
    }




    public static void Shout(string shoutText, ShoutPrefabID prefabID, DrawnObject aboveObject) {
        FloatingText.CreateOverheadSpeech( shoutText, PrefabDB.GetPrefab( prefabID.ToString() ), aboveObject.PositionTopCenter, aboveObject.LocalPositionAnimTarget);
    }




    #region Data Sheet Loader

    static void LoadSheet () {
        ExcelTextDatabase db = new ExcelTextDatabase( k_DataResourceFileName );

        foreach ( ExcelRow row in db.Rows ) {
            if ((string)row["Category"]=="")
                continue;
            AddShout( row );
        }
    }




	#endregion
}
