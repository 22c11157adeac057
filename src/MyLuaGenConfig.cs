/*
 * Static configuration lists that xLua reads through their attributes. One list names the types
 * Lua may call into. Another names the delegate and interface types that Lua functions or tables
 * can be bound to when C# calls back. The last names the members left out of generated bindings.
 * Nothing here runs at game time apart from initializing these lists.
 */
using System;
using System.Collections.Generic;
using XLua;

/// <summary>
/// LuaCallCSharp carries GenFlag.No, so the listed types are reachable from Lua without generated
/// wrappers. CSharpCallLua lets a Lua function be passed where C# expects one of those delegates,
/// such as MsgHandler.HandleFuncDelegate or UIEventListener.VoidHandle, and lets IEnumerator be
/// backed by Lua. Each BlackList entry gives a type's full name, then a member name, then optional
/// parameter type names that pick out one overload. For example, the DirectoryInfo
/// CreateSubdirectory entry with String and DirectorySecurity excludes only that two-argument
/// overload. The entries with no parameter types exclude the member by name.
/// </summary>
public static class MyLuaGenConfig
{
    //LuaCallCSharp min range
    [LuaCallCSharp(GenFlag.No)]
    public static List<Type> LuaCallCSharp = new List<Type>()
    {
        typeof (object),
typeof (UnityEngine.Object),
typeof (UnityEngine.Vector2),
typeof (UnityEngine.Vector3),
typeof (UnityEngine.Vector4),
typeof (UnityEngine.Quaternion),
typeof (UnityEngine.Color),
typeof (UnityEngine.Ray),
typeof (UnityEngine.Bounds),
typeof (UnityEngine.Ray2D),
typeof (UnityEngine.Time),
typeof (UnityEngine.GameObject),
typeof (UnityEngine.Component),
typeof (UnityEngine.Behaviour),
typeof (UnityEngine.Transform),
typeof (UnityEngine.Resources),
typeof (UnityEngine.TextAsset),
typeof (UnityEngine.Keyframe),
typeof (UnityEngine.AnimationCurve),
typeof (UnityEngine.AnimationClip),
typeof (UnityEngine.RuntimePlatform),
typeof (UnityEngine.Application),
typeof (UnityEngine.MonoBehaviour),
typeof (UnityEngine.ParticleSystem),
typeof (UnityEngine.SkinnedMeshRenderer),
typeof (UnityEngine.Renderer),
typeof (UnityEngine.WWW),
typeof (List<int>),
typeof (List<string>),
typeof (Action<string>),
typeof (UnityEngine.Debug),
typeof (PureMVC.Patterns.Notification),
typeof (LuaBehaviour),
typeof (AppFacade),
typeof (LuaMediator),
typeof (AdapterHelper),
typeof (MsgHandler),
typeof (AssetMgr),
typeof (DataBuffer),
typeof (UIEventListener),
typeof (UnityEngine.EventSystems.EventSystem),
typeof (UnityEngine.EventSystems.PointerEventData),
typeof (UnityEngine.Rect),
typeof (UnityEngine.RectTransform),
typeof (UnityEngine.UI.Button),
typeof (LuaGameMain),
typeof (LocalDataMgr),
typeof (UILoading),
typeof (GlobalData),
typeof (GameUtil),
typeof (SDKEventHandle),
typeof (ConfigMgr),
typeof (UnityEngine.Time),
typeof (System.DateTime),
typeof (MyNotifycation),
    };
    //LuaCallCSharp max range
    
    //CSharpCallLua min range
    [CSharpCallLua]
    public static List<Type> CSharpCallLua = new List<Type>()
    {
        typeof (Action),
typeof (System.Func<double,double,double>),
typeof (Action<string>),
typeof (Action<double>),
typeof (Action<PureMVC.Interfaces.INotification>),
typeof (UnityEngine.Events.UnityAction),
typeof (System.Collections.IEnumerator),
typeof (MsgHandler.HandleFuncDelegate),
typeof (UIEventListener.VoidHandle),
    };
    //CSharpCallLua max range
    
    [BlackList]
    public static List<List<string>> BlackList = new List<List<string>>()
    {
new List<string>(){"UnityEngine.WWW", "movie"},
new List<string>(){"UnityEngine.Texture2D", "alphaIsTransparency"},
new List<string>(){"UnityEngine.Security", "GetChainOfTrustValue"},
new List<string>(){"UnityEngine.CanvasRenderer", "onRequestRebuild"},
new List<string>(){"UnityEngine.Light", "areaSize"},
new List<string>(){"UnityEngine.AnimatorOverrideController", "PerformOverrideClipListCleanup"},
new List<string>(){"UnityEngine.Application", "ExternalEval"},
new List<string>(){"UnityEngine.GameObject", "networkView"},
new List<string>(){"UnityEngine.Component", "networkView"},
new List<string>(){"System.IO.FileInfo", "GetAccessControl", "System.Security.AccessControl.AccessControlSections"},
new List<string>(){"System.IO.FileInfo", "SetAccessControl", "System.Security.AccessControl.FileSecurity"},
new List<string>(){"System.IO.DirectoryInfo", "GetAccessControl", "System.Security.AccessControl.AccessControlSections"},
new List<string>(){"System.IO.DirectoryInfo", "SetAccessControl", "System.Security.AccessControl.DirectorySecurity"},
new List<string>(){"System.IO.DirectoryInfo", "CreateSubdirectory", "System.String", "System.Security.AccessControl.DirectorySecurity"},
new List<string>(){"System.IO.DirectoryInfo", "Create", "System.Security.AccessControl.DirectorySecurity"},
new List<string>(){"UnityEngine.MonoBehaviour", "runInEditMode"},

    };
}
