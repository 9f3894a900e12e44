/*
 * Holds one cutscene scene's assets, keyed by GameObject name in Initialize, and offers empty open
 * and close hooks that Cutscene calls when it activates or deactivates the display.
 */
using System.Collections.Generic;
using UnityEngine;

public class CutsceneDisplay : ViewComponent
{
    public List<GameObject> m_assets;

    public Dictionary<string, GameObject> assetMap;

    public override void Initialize()
    {
        base.Initialize();
        assetMap = new Dictionary<string, GameObject>();
        for (var i = 0; i < m_assets.Count; ++i)
        {
            // Two assets with the same name make Dictionary.Add throw.
            assetMap.Add(m_assets[i].name, m_assets[i]);
        }
    }

    public virtual void open()
    {
    }

    public virtual void close()
    {
    }

    public T getAsset<T>( string p_name ) where T : Component
    {
        if ( assetMap.ContainsKey( p_name ) )
        {
            return assetMap[p_name].GetComponent<T>();
        }

        return null;
    }
}
