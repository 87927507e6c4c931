/*
 * Wraps a value so that Lua code can subscribe to its changes. Assigning Value stores the new
 * value and raises onValueChange with the new and old values, but only when they differ. The
 * closed subclasses below are the types that Lua code can bind to.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using XLua;

/*
 * 用以在lua中绑定监听属性更新，目前支持的类型都是定义在BindAbleVariables里面的
 */

public class BindAbleProperty<T>
{
    /// <summary>
    /// Handlers receive (newValue, oldValue), in that order.
    /// </summary>
    public event Action<T, T> onValueChange;

    private T value;
    public T Value
    {
        get => value;
        set
        {
            // The static object.Equals handles null strings, and floats and vectors compare
            // exactly. Example: with Value 3, setting 5 fires (5, 3); setting 5 again fires
            // nothing. Assigning the type's default value to a fresh instance fires nothing
            // either.
            if (!Equals(value, this.value))
            {
                // The old value is captured before the overwrite so handlers can see both.
                var lastValue = this.value;
                this.value = value;
                if (onValueChange != null) onValueChange(value, lastValue);
            }
        }
    }
}
/// <summary>
/// Each subclass closes the generic type and adds no members.
/// </summary>
[LuaCallCSharp(GenFlag.No)] public class BindAbleInt : BindAbleProperty<int> { }
[LuaCallCSharp(GenFlag.No)] public class BindAbleFloat : BindAbleProperty<float> { }
[LuaCallCSharp(GenFlag.No)] public class BindAbleVector3 : BindAbleProperty<Vector3> { }
[LuaCallCSharp(GenFlag.No)] public class BindAbleVector2 : BindAbleProperty<Vector2> { }
[LuaCallCSharp(GenFlag.No)] public class BindAbleColor : BindAbleProperty<Color> { }
[LuaCallCSharp(GenFlag.No)] public class BindAbleBool : BindAbleProperty<bool> { }
[LuaCallCSharp(GenFlag.No)] public class BindAbleString : BindAbleProperty<string> { }
