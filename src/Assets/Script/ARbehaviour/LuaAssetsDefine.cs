/*
 * Inspector asset holding Lua script text assets keyed by name, edited through Odin's dictionary
 * drawer.
 */
using UnityEngine;
using System.Collections.Generic;
using Sirenix.OdinInspector;

[CreateAssetMenu]
public class LuaAssetsDefine : SerializedScriptableObject
{
    [DictionaryDrawerSettings(KeyLabel = "名字", ValueLabel = "文本")]

    public Dictionary<string, TextAsset> luaScriptDictionary = new Dictionary<string, TextAsset>();

}
