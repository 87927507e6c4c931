/*
 * Relays AR target events to Lua. InitEnv reads the OnFind, OnLost, OnLoaded and OnUnLoaded
 * functions from the script's environment, and each public method calls the matching function.
 */
using File = System.IO.File;
using UnityEngine;
using easyar;
using System;
using XLua;

public class LuaARBehaviour : CustomLuaBehaviour
{
	public string ARUniqueName = "";

    /// <summary>
    /// Each delegate is read once in InitEnv. If a call comes before InitEnv, or the script lacks
    /// that function, the delegate is null and the call is skipped.
    /// </summary>
    Action luaOnFind;
    Action luaOnLost;
    Action<Target,bool > luaOnLoaded;
    Action<Target, bool> luaOnUnLoaded;

	public override void InitEnv()
	{
		base.InitEnv();
		selfEnv.Get("OnFind", out luaOnFind);
		selfEnv.Get("OnLost", out luaOnLost);
		selfEnv.Get("OnLoaded", out luaOnLoaded);
		selfEnv.Get("OnUnLoaded", out luaOnUnLoaded);
	}

	public void OnFind()
    {
        luaOnFind?.Invoke();
    }

    public void OnLost()
    {
        luaOnLost?.Invoke();
    }

    public void OnLoaded(Target target,bool status) {
        luaOnLoaded?.Invoke(target,status);
    }
    public void OnUnLoaded(Target target, bool status)
    {
        luaOnUnLoaded?.Invoke(target, status);
    }
}
