/*
 * Exposes AssetsLoadHelper to Lua through XLua. __Register installs the instance method, getter
 * and setter tables and a constructor on the class table. Each remaining static function is a
 * lua_CSFunction callback that Lua invokes with a raw state pointer. Each member callback looks up
 * the ObjectTranslator for that state, reads the receiver from stack slot 1 and its arguments from
 * the following slots, calls the matching AssetsLoadHelper member, pushes any result and returns
 * how many values it left for Lua. Exceptions inside the callbacks become Lua errors carrying the
 * exception text. Asynchronous members take Lua functions as delegates, so their results arrive
 * later through those callbacks instead of as return values.
 */
using LuaAPI = XLua.LuaDLL.Lua;
using RealStatePtr = System.IntPtr;
using LuaCSFunction = XLua.LuaDLL.lua_CSFunction;

using System;
using XLua;
namespace XLua.CSObjectWrap
{
    /// <summary>
    /// Holds only static entry points and keeps no state of its own; the helper instance always
    /// comes from the Lua stack.
    /// </summary>
    public class AssetsLoadHelperWrap
    {
        /// <summary>
        /// Must run once per Lua state before scripts touch AssetsLoadHelper. It binds each
        /// Lua-visible name to a callback below, using the same names as the C# members so Lua code
        /// reads like the C# API.
        /// </summary>
        public static void __Register(RealStatePtr L)
        {
        // The translator is per Lua state; it maps stack values to C# objects and back, so each
        // callback later fetches it again from L instead of caching it.
        ObjectTranslator translator  = ObjectTranslatorPool.Instance.Find(L);
            System.Type type = typeof(AssetsLoadHelper);
            // The counts 12, 9 and 9 match the method, getter and setter registrations that
            // follow, so a member added or removed below needs these numbers kept in step.
            Utils.BeginObjectRegister(type, L, translator, 0, 12, 9, 9, -1);
            
			// METHOD_IDX entries are called with colon syntax, for example
			// helper:getLuaScript(name), which places the helper in slot 1 ahead of the arguments.
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "checkAssetBundleLoaded", __m_checkAssetBundleLoaded);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "tryDownloadAllLuaScripts", __m_tryDownloadAllLuaScripts);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "tryDownloadAllPages", __m_tryDownloadAllPages);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "InitConfig", __m_InitConfig);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "getLuaScript", __m_getLuaScript);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "getLuaByName", __m_getLuaByName);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "loadPageByPath", __m_loadPageByPath);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "loadDialogByPath", __m_loadDialogByPath);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "loadConfigByPath", __m_loadConfigByPath);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "loadArAssetsGroupByName", __m_loadArAssetsGroupByName);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "loadArAssetsGroup", __m_loadArAssetsGroup);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "preloadMasterLua", __m_preloadMasterLua);
			
			// GETTER_IDX entries make helper.PagePath in Lua run the matching __g_get_ callback
			// instead of a function lookup.
			Utils.RegisterFunc(L, Utils.GETTER_IDX, "defaultConfig", __g_get_defaultConfig);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "activeConfig", __g_get_activeConfig);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "ApplicationConfigUrl", __g_get_ApplicationConfigUrl);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "masterMonobehaviouPath", __g_get_masterMonobehaviouPath);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "ConfigPath", __g_get_ConfigPath);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "PagePath", __g_get_PagePath);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "DialogPath", __g_get_DialogPath);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "ARAssetsPath", __g_get_ARAssetsPath);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "ScriptPath", __g_get_ScriptPath);
            
			// SETTER_IDX entries make an assignment such as helper.PagePath = "x" run the matching
			// __s_set_ callback with the helper in slot 1 and the new value in slot 2.
			Utils.RegisterFunc(L, Utils.SETTER_IDX, "defaultConfig", __s_set_defaultConfig);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "activeConfig", __s_set_activeConfig);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "ApplicationConfigUrl", __s_set_ApplicationConfigUrl);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "masterMonobehaviouPath", __s_set_masterMonobehaviouPath);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "ConfigPath", __s_set_ConfigPath);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "PagePath", __s_set_PagePath);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "DialogPath", __s_set_DialogPath);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "ARAssetsPath", __s_set_ARAssetsPath);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "ScriptPath", __s_set_ScriptPath);
            
			// No extra handlers are passed here, so a name that is not registered above has no
			// binding in Lua.
			Utils.EndObjectRegister(type, L, translator, null, null,
			    null, null, null);

			// Registers __CreateInstance as the constructor on the class table; no static members
			// are added between this call and EndClassRegister.
			Utils.BeginClassRegister(type, L, __CreateInstance, 1, 0, 0);
			
			
			// Closes the class registration opened above; the two calls must stay paired around
			// any static member registration.
			Utils.EndClassRegister(type, L, translator);
        }
		
		
		/// <summary>
		/// Builds a new AssetsLoadHelper when Lua calls the class like a function and pushes it as
		/// a userdata bound to the C# object.
		/// </summary>
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int __CreateInstance(RealStatePtr L)
        {
            
			try {
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
				// Exactly one stack value means the call carried no constructor arguments; any
				// other count skips creation and reaches the "invalid arguments" error at the end.
				if(LuaAPI.lua_gettop(L) == 1)
				{
					AssetsLoadHelper gen_ret = new AssetsLoadHelper();
					translator.Push(L, gen_ret);
					// Returns 1 because one value, the new helper, is left on the stack for the
					// caller.
					return 1;
				}
				
			}
			catch(System.Exception gen_e) {
				// luaL_error raises a Lua error and does not come back; the return only satisfies
				// the C# signature.
				return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
			}
			// Reached when the argument count is not 1, for example AssetsLoadHelper("x") with a
			// stack count of 2.
			return LuaAPI.luaL_error(L, "invalid arguments to AssetsLoadHelper constructor!");
            
        }
		
		
        
		
        
        /// <summary>
        /// Answers synchronously whether the bundle at the given path is loaded, pushing the bool
        /// result as a Lua boolean.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int __m_checkAssetBundleLoaded(RealStatePtr L)
        {
		    try {
            
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                // The receiver must be in slot 1. Called with dot syntax, slot 1 holds the path
                // instead, so the cast or the later call throws and the catch below turns it into
                // a Lua error.
                AssetsLoadHelper gen_to_be_invoked = (AssetsLoadHelper)translator.FastGetCSObj(L, 1);
            
            
                
                {
                    // lua_tostring also accepts a number and converts it; a nil or missing
                    // argument is handed on as null.
                    string path = LuaAPI.lua_tostring(L, 2);
                    
                        var gen_ret = gen_to_be_invoked.checkAssetBundleLoaded( path );
                        LuaAPI.lua_pushboolean(L, gen_ret);
                    
                    
                    
                    // Returns 1 because the boolean pushed above is the only result.
                    return 1;
                }
                
            }
            catch (System.Exception gen_e) {
                // The exception text, including its stack trace, is passed to Lua as the error
                // message.
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        
        /// <summary>
        /// Starts downloading all Lua scripts and returns nothing to Lua at once; completion is
        /// signalled only through the finishCallback delegate.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int __m_tryDownloadAllLuaScripts(RealStatePtr L)
        {
		    try {
            
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AssetsLoadHelper gen_to_be_invoked = (AssetsLoadHelper)translator.FastGetCSObj(L, 1);
                
                
                {
                    // The Lua function in slot 2 is wrapped as an Action, so the helper can invoke
                    // it later from C# when the download finishes.
                    System.Action finishCallback = translator.GetDelegate<System.Action>(L, 2);
                    gen_to_be_invoked.tryDownloadAllLuaScripts( finishCallback );
                    
                    
                    
                    // Returns 0 because nothing is pushed; Lua code that needs the outcome must
                    // wait for the callback.
                    return 0;
                }
                
            }
            catch (System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        
        /// <summary>
        /// Same calling pattern as tryDownloadAllLuaScripts, but for pages: slot 2 is the
        /// completion function and no value is returned.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int __m_tryDownloadAllPages(RealStatePtr L)
        {
		    try {
            
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AssetsLoadHelper gen_to_be_invoked = (AssetsLoadHelper)translator.FastGetCSObj(L, 1);
                
                
                {
                    System.Action finishCallback = translator.GetDelegate<System.Action>(L, 2);
                    gen_to_be_invoked.tryDownloadAllPages( finishCallback );
                    
                    
                    
                    return 0;
                }
                
            }
            catch (System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        
        /// <summary>
        /// Passes the Lua function in slot 2 as the callback for InitConfig and returns no values;
        /// config-dependent work in Lua belongs inside that callback.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int __m_InitConfig(RealStatePtr L)
        {
		    try {
            
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AssetsLoadHelper gen_to_be_invoked = (AssetsLoadHelper)translator.FastGetCSObj(L, 1);
                
                
                {
                    System.Action callback = translator.GetDelegate<System.Action>(L, 2);
                    gen_to_be_invoked.InitConfig( callback );
                    
                    
                    
                    return 0;
                }
                
            }
            catch (System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        
        /// <summary>
        /// Looks up a script by name and returns its text to Lua synchronously as a string.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int __m_getLuaScript(RealStatePtr L)
        {
		    try {
            
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AssetsLoadHelper gen_to_be_invoked = (AssetsLoadHelper)translator.FastGetCSObj(L, 1);
            
            
                
                {
                    string scriptName = LuaAPI.lua_tostring(L, 2);
                    
                        var gen_ret = gen_to_be_invoked.getLuaScript( scriptName );
                        // A null result is pushed as nil, so Lua callers can test the return for
                        // nil when the script is not found.
                        LuaAPI.lua_pushstring(L, gen_ret);
                    
                    
                    
                    return 1;
                }
                
            }
            catch (System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        
        /// <summary>
        /// Same shape as getLuaScript but keyed by file name; the string result, or nil for null,
        /// is the single return value.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int __m_getLuaByName(RealStatePtr L)
        {
		    try {
            
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AssetsLoadHelper gen_to_be_invoked = (AssetsLoadHelper)translator.FastGetCSObj(L, 1);
            
            
                
                {
                    string fileName = LuaAPI.lua_tostring(L, 2);
                    
                        var gen_ret = gen_to_be_invoked.getLuaByName( fileName );
                        LuaAPI.lua_pushstring(L, gen_ret);
                    
                    
                    
                    return 1;
                }
                
            }
            catch (System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        
        /// <summary>
        /// Loads a page asynchronously: slot 2 is the path and slot 3 a Lua function that receives
        /// the BaseUIPage, and nothing is returned directly.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int __m_loadPageByPath(RealStatePtr L)
        {
		    try {
            
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AssetsLoadHelper gen_to_be_invoked = (AssetsLoadHelper)translator.FastGetCSObj(L, 1);
                
                
                {
                    string path = LuaAPI.lua_tostring(L, 2);
                    // The Action<BaseUIPage> wrapper converts the page back into a Lua value when
                    // the helper invokes it, so the Lua function gets the page object as its
                    // argument.
                    System.Action<BaseUIPage> callback = translator.GetDelegate<System.Action<BaseUIPage>>(L, 3);
                    gen_to_be_invoked.loadPageByPath( path, callback );
                    
                    
                    
                    return 0;
                }
                
            }
            catch (System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        
        /// <summary>
        /// Unlike loadPageByPath, the dialog is returned synchronously; the result of
        /// loadDialogByPath is pushed as the single return value.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int __m_loadDialogByPath(RealStatePtr L)
        {
		    try {
            
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AssetsLoadHelper gen_to_be_invoked = (AssetsLoadHelper)translator.FastGetCSObj(L, 1);
                
                
                {
                    string path = LuaAPI.lua_tostring(L, 2);
                    
                        var gen_ret = gen_to_be_invoked.loadDialogByPath( path );
                        // translator.Push wraps the returned C# object as userdata so Lua can call
                        // its members; a null result reaches Lua as nil.
                        translator.Push(L, gen_ret);
                    
                    
                    
                    return 1;
                }
                
            }
            catch (System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        
        /// <summary>
        /// Loads a config by path and returns it synchronously, using the same push-and-return-1
        /// pattern as loadDialogByPath.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int __m_loadConfigByPath(RealStatePtr L)
        {
		    try {
            
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AssetsLoadHelper gen_to_be_invoked = (AssetsLoadHelper)translator.FastGetCSObj(L, 1);
                
                
                {
                    string path = LuaAPI.lua_tostring(L, 2);
                    
                        var gen_ret = gen_to_be_invoked.loadConfigByPath( path );
                        translator.Push(L, gen_ret);
                    
                    
                    
                    return 1;
                }
                
            }
            catch (System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        
        /// <summary>
        /// The only method here that checks its argument count, so Lua may omit trailing callbacks.
        /// Each omitted callback is passed to the helper as null.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int __m_loadArAssetsGroupByName(RealStatePtr L)
        {
		    try {
            
            
            
			    // The count includes the receiver, so helper:loadArAssetsGroupByName("g", done)
			    // gives 3: self, the name and one callback.
			    int gen_param_count = LuaAPI.lua_gettop(L);
            
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AssetsLoadHelper gen_to_be_invoked = (AssetsLoadHelper)translator.FastGetCSObj(L, 1);
                
                
                
                {
                    // Five values means name, completion, progress and error callbacks were all
                    // given. Slot 2 must be nil or a real string; a number fails this check,
                    // unlike the other methods that call lua_tostring without a type test.
                    if((gen_param_count == 5)&& (LuaAPI.lua_isnil(L, 2) || LuaAPI.lua_type(L, 2) == LuaTypes.LUA_TSTRING)&& translator.Assignable<System.Action>(L, 3)&& translator.Assignable<System.Action<long, long>>(L, 4)&& translator.Assignable<System.Action<string>>(L, 5)) 
                    {
                        string name = LuaAPI.lua_tostring(L, 2);
                        System.Action callback = translator.GetDelegate<System.Action>(L, 3);
                        System.Action<long, long> progress = translator.GetDelegate<System.Action<long, long>>(L, 4);
                        System.Action<string> errorCallback = translator.GetDelegate<System.Action<string>>(L, 5);
                        
                        gen_to_be_invoked.loadArAssetsGroupByName( name, callback, progress, errorCallback );
                        
                        
                        
                        return 0;
                    }
                    // Four values: the error callback is left out and passed as null, so a failed
                    // load has no Lua function to report to.
                    if((gen_param_count == 4)&& (LuaAPI.lua_isnil(L, 2) || LuaAPI.lua_type(L, 2) == LuaTypes.LUA_TSTRING)&& translator.Assignable<System.Action>(L, 3)&& translator.Assignable<System.Action<long, long>>(L, 4)) 
                    {
                        string name = LuaAPI.lua_tostring(L, 2);
                        System.Action callback = translator.GetDelegate<System.Action>(L, 3);
                        System.Action<long, long> progress = translator.GetDelegate<System.Action<long, long>>(L, 4);
                        
                        gen_to_be_invoked.loadArAssetsGroupByName( name, callback, progress, null );
                        
                        
                        
                        return 0;
                    }
                    // Three values: the worked example above lands here, calling the helper with
                    // done as callback and null for both progress and errorCallback.
                    if((gen_param_count == 3)&& (LuaAPI.lua_isnil(L, 2) || LuaAPI.lua_type(L, 2) == LuaTypes.LUA_TSTRING)&& translator.Assignable<System.Action>(L, 3)) 
                    {
                        string name = LuaAPI.lua_tostring(L, 2);
                        System.Action callback = translator.GetDelegate<System.Action>(L, 3);
                        
                        gen_to_be_invoked.loadArAssetsGroupByName( name, callback, null, null );
                        
                        
                        
                        return 0;
                    }
                    // Two values: only self and the name, so the load starts with no callbacks at
                    // all and Lua is not told when it finishes.
                    if((gen_param_count == 2)&& (LuaAPI.lua_isnil(L, 2) || LuaAPI.lua_type(L, 2) == LuaTypes.LUA_TSTRING)) 
                    {
                        string name = LuaAPI.lua_tostring(L, 2);
                        
                        gen_to_be_invoked.loadArAssetsGroupByName( name, null, null, null );
                        
                        
                        
                        return 0;
                    }
                }
                
			    // Reached when no branch matched, such as a count of 1 or of 6 and more, or a
			    // wrong type in any checked slot.
			    return LuaAPI.luaL_error(L, "invalid arguments to AssetsLoadHelper.loadArAssetsGroupByName!");
            }
            catch (System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        
        /// <summary>
        /// Takes an ARSceneVersionGroup object instead of a name. All four arguments are read by
        /// position with no count check, unlike loadArAssetsGroupByName.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int __m_loadArAssetsGroup(RealStatePtr L)
        {
		    try {
            
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AssetsLoadHelper gen_to_be_invoked = (AssetsLoadHelper)translator.FastGetCSObj(L, 1);
                
                
                {
                    // GetObject with the expected type converts slot 2 to an ARSceneVersionGroup;
                    // the explicit cast then fixes the type for the call.
                    ARSceneVersionGroup group = (ARSceneVersionGroup)translator.GetObject(L, 2, typeof(ARSceneVersionGroup));
                    System.Action callback = translator.GetDelegate<System.Action>(L, 3);
                    System.Action<long, long> progress = translator.GetDelegate<System.Action<long, long>>(L, 4);
                    System.Action<string> errorCallback = translator.GetDelegate<System.Action<string>>(L, 5);
                    gen_to_be_invoked.loadArAssetsGroup( group, callback, progress, errorCallback );
                    
                    
                    
                    return 0;
                }
                
            }
            catch (System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        
        /// <summary>
        /// Starts preloading the master Lua code and passes the Lua function in slot 2 as the
        /// completion callback; nothing is returned directly.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int __m_preloadMasterLua(RealStatePtr L)
        {
		    try {
            
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AssetsLoadHelper gen_to_be_invoked = (AssetsLoadHelper)translator.FastGetCSObj(L, 1);
                
                
                {
                    System.Action callback = translator.GetDelegate<System.Action>(L, 2);
                    gen_to_be_invoked.preloadMasterLua( callback );
                    
                    
                    
                    return 0;
                }
                
            }
            catch (System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        

        /// <summary>
        /// Reads defaultConfig for Lua; the value is pushed through the translator because it is a
        /// C# object, not a Lua primitive.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int __g_get_defaultConfig(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AssetsLoadHelper gen_to_be_invoked = (AssetsLoadHelper)translator.FastGetCSObj(L, 1);
            
			
                translator.Push(L, gen_to_be_invoked.defaultConfig);
            
			
			} catch(System.Exception gen_e) {
				return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
			}
            // Each getter returns 1 after the try block: the pushed property value is the single
            // result of the field access in Lua.
            return 1;
        }
        
        /// <summary>
        /// Same as the defaultConfig getter but for activeConfig, so Lua can read the currently
        /// active VersionConfig object.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int __g_get_activeConfig(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AssetsLoadHelper gen_to_be_invoked = (AssetsLoadHelper)translator.FastGetCSObj(L, 1);
            
			
                translator.Push(L, gen_to_be_invoked.activeConfig);
            
			
			} catch(System.Exception gen_e) {
				return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
			}
            return 1;
        }
        
        /// <summary>
        /// String getters use lua_pushstring directly instead of the translator, so Lua receives a
        /// plain string rather than userdata.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int __g_get_ApplicationConfigUrl(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AssetsLoadHelper gen_to_be_invoked = (AssetsLoadHelper)translator.FastGetCSObj(L, 1);
            
			
                LuaAPI.lua_pushstring(L, gen_to_be_invoked.ApplicationConfigUrl);
            
			
			} catch(System.Exception gen_e) {
				return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
			}
            return 1;
        }
        
        /// <summary>
        /// Pushes masterMonobehaviouPath as a Lua string; like the other string getters, a null
        /// value is pushed as nil.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int __g_get_masterMonobehaviouPath(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AssetsLoadHelper gen_to_be_invoked = (AssetsLoadHelper)translator.FastGetCSObj(L, 1);
            
			
                LuaAPI.lua_pushstring(L, gen_to_be_invoked.masterMonobehaviouPath);
            
			
			} catch(System.Exception gen_e) {
				return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
			}
            return 1;
        }
        
        /// <summary>
        /// Exposes ConfigPath as a string property; the Lua side reads it as helper.ConfigPath.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int __g_get_ConfigPath(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AssetsLoadHelper gen_to_be_invoked = (AssetsLoadHelper)translator.FastGetCSObj(L, 1);
            
			
                LuaAPI.lua_pushstring(L, gen_to_be_invoked.ConfigPath);
            
			
			} catch(System.Exception gen_e) {
				return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
			}
            return 1;
        }
        
        /// <summary>
        /// Exposes PagePath as a string property with the same push-and-return-1 pattern.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int __g_get_PagePath(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AssetsLoadHelper gen_to_be_invoked = (AssetsLoadHelper)translator.FastGetCSObj(L, 1);
            
			
                LuaAPI.lua_pushstring(L, gen_to_be_invoked.PagePath);
            
			
			} catch(System.Exception gen_e) {
				return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
			}
            return 1;
        }
        
        /// <summary>
        /// Exposes DialogPath as a string property with the same push-and-return-1 pattern.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int __g_get_DialogPath(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AssetsLoadHelper gen_to_be_invoked = (AssetsLoadHelper)translator.FastGetCSObj(L, 1);
            
			
                LuaAPI.lua_pushstring(L, gen_to_be_invoked.DialogPath);
            
			
			} catch(System.Exception gen_e) {
				return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
			}
            return 1;
        }
        
        /// <summary>
        /// Exposes ARAssetsPath as a string property with the same push-and-return-1 pattern.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int __g_get_ARAssetsPath(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AssetsLoadHelper gen_to_be_invoked = (AssetsLoadHelper)translator.FastGetCSObj(L, 1);
            
			
                LuaAPI.lua_pushstring(L, gen_to_be_invoked.ARAssetsPath);
            
			
			} catch(System.Exception gen_e) {
				return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
			}
            return 1;
        }
        
        /// <summary>
        /// Exposes ScriptPath as a string property with the same push-and-return-1 pattern.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int __g_get_ScriptPath(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AssetsLoadHelper gen_to_be_invoked = (AssetsLoadHelper)translator.FastGetCSObj(L, 1);
            
			
                LuaAPI.lua_pushstring(L, gen_to_be_invoked.ScriptPath);
            
			
			} catch(System.Exception gen_e) {
				return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
			}
            return 1;
        }
        
        
        
        
        /// <summary>
        /// Setters return 0 because an assignment in Lua yields no value; the new value is read
        /// from slot 2.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int __s_set_defaultConfig(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AssetsLoadHelper gen_to_be_invoked = (AssetsLoadHelper)translator.FastGetCSObj(L, 1);
                // GetObject converts the Lua value in slot 2 to a VersionConfig; assigning nil in
                // Lua gives the field a null reference.
                gen_to_be_invoked.defaultConfig= (VersionConfig)translator.GetObject(L, 2, typeof(VersionConfig));
            
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
        /// <summary>
        /// Replaces activeConfig from slot 2 with the same conversion as the defaultConfig setter.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int __s_set_activeConfig(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AssetsLoadHelper gen_to_be_invoked = (AssetsLoadHelper)translator.FastGetCSObj(L, 1);
                gen_to_be_invoked.activeConfig= (VersionConfig)translator.GetObject(L, 2, typeof(VersionConfig));
            
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
        /// <summary>
        /// Assigns ApplicationConfigUrl from slot 2; a number assigned in Lua is stored as its
        /// string form, and nil becomes null.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int __s_set_ApplicationConfigUrl(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AssetsLoadHelper gen_to_be_invoked = (AssetsLoadHelper)translator.FastGetCSObj(L, 1);
                gen_to_be_invoked.ApplicationConfigUrl = LuaAPI.lua_tostring(L, 2);
            
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
        /// <summary>
        /// Assigns masterMonobehaviouPath from the string or number in slot 2, with nil stored as
        /// null.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int __s_set_masterMonobehaviouPath(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AssetsLoadHelper gen_to_be_invoked = (AssetsLoadHelper)translator.FastGetCSObj(L, 1);
                gen_to_be_invoked.masterMonobehaviouPath = LuaAPI.lua_tostring(L, 2);
            
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
        /// <summary>
        /// Assigns ConfigPath from slot 2 using the same lua_tostring conversion as the other
        /// string setters.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int __s_set_ConfigPath(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AssetsLoadHelper gen_to_be_invoked = (AssetsLoadHelper)translator.FastGetCSObj(L, 1);
                gen_to_be_invoked.ConfigPath = LuaAPI.lua_tostring(L, 2);
            
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
        /// <summary>
        /// Assigns PagePath from slot 2 using the same lua_tostring conversion.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int __s_set_PagePath(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AssetsLoadHelper gen_to_be_invoked = (AssetsLoadHelper)translator.FastGetCSObj(L, 1);
                gen_to_be_invoked.PagePath = LuaAPI.lua_tostring(L, 2);
            
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
        /// <summary>
        /// Assigns DialogPath from slot 2 using the same lua_tostring conversion.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int __s_set_DialogPath(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AssetsLoadHelper gen_to_be_invoked = (AssetsLoadHelper)translator.FastGetCSObj(L, 1);
                gen_to_be_invoked.DialogPath = LuaAPI.lua_tostring(L, 2);
            
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
        /// <summary>
        /// Assigns ARAssetsPath from slot 2 using the same lua_tostring conversion.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int __s_set_ARAssetsPath(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AssetsLoadHelper gen_to_be_invoked = (AssetsLoadHelper)translator.FastGetCSObj(L, 1);
                gen_to_be_invoked.ARAssetsPath = LuaAPI.lua_tostring(L, 2);
            
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
        /// <summary>
        /// Assigns ScriptPath from slot 2; like every setter here, any exception is reported to Lua
        /// as an error instead of leaving the value half set.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int __s_set_ScriptPath(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AssetsLoadHelper gen_to_be_invoked = (AssetsLoadHelper)translator.FastGetCSObj(L, 1);
                gen_to_be_invoked.ScriptPath = LuaAPI.lua_tostring(L, 2);
            
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
		
		
		
		
    }
}
