/*
 * Asset holding a base server URL and lists for Lua scripts, pages and AR scene groups;
 * CreateAssetMenu lets it be made in the editor.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu]
public class VersionConfig : ScriptableObject
{
    public string baseServerUrl = "";
    public List<AssetsVersionObject> luaScriptsObjects = new List<AssetsVersionObject>();
    public List<AssetsVersionObject> pagesVersionObjects = new List<AssetsVersionObject>();
    public List<ARSceneVersionGroup> aRSceneVersionGroups = new List<ARSceneVersionGroup>();
}
