/*
 * Wraps one Dialogue item holding a single dialogue string. The item is registered with
 * GDEDataManager on construction, filled from a dictionary and then from GDEDataManager, and
 * written back through its setter and SaveToDict.
 */
using UnityEngine;

using System.Collections.Generic;

namespace GameDataEditor
{
    public class GDEDialogueData : IGDEData
    {
        string _dialogue;

        public GDEDialogueData(string key)
            : base(key)
        {
            GDEDataManager.RegisterItem( this.SchemaName(), key );
        }

public string dialogue
{
    get { return _dialogue; }
    set
    {
        // Strings that are equal by content skip SetString; changing "a" to "b" calls it with "b".
        if( _dialogue != value )
        {
            _dialogue = value;
            GDEDataManager.SetString( _key, dialogueKey, _dialogue );
        }
    }
}

        public override Dictionary<string,object> SaveToDict()
        {
            var dict = new Dictionary<string,object>() { {"_gdeSchema","Dialogue"} };
            dict.Merge( true, dialogue.ToGDEDict(dialogueKey) );
            
            return dict;
        }

        public override void UpdateCustomItems( bool rebuildKeyList )
        {
        }

        public override void LoadFromDict( string dataKey, Dictionary<string,object> dict)
        {
            _key = dataKey;
            
            if( dict == null )
            {
                // A null dictionary skips straight to GDEDataManager's value, and any dialogue
                // already held becomes the value passed in.
                LoadFromSavedData( dataKey );
                return;
            }
            
dict.TryGetString( dialogueKey, out _dialogue );
            LoadFromSavedData( dataKey );
        
        }
        
        public override void LoadFromSavedData( string dataKey )
        {
            _key = dataKey;
            
_dialogue = GDEDataManager.GetString( _key, dialogueKey, _dialogue );
        }
        
        static string dialogueKey = "dialogue";
    }
}
