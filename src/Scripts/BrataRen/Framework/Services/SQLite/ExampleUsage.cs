/*
 * Serializable struct that pairs a list of field updates with a doInsertRow flag.
 */
using System;
using System.Collections.Generic;
using BrataRen.Framework.Services.SQLite;
using UnityEngine;
using Object = System.Object;

namespace BrataRen.Framework.Services.SQLite.Example
{
    [Serializable]
    public struct UpdateRow
    {
        public List<UpdateField> fields;
        public bool doInsertRow;
    }
}
