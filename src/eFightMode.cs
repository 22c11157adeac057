/// <summary>
/// Battle mode, as the server sends it in the match result. The member names appear in the scene
/// roots ("/Scene_MELEE", "/Scene_ESCAPE"); GameUtil.SetSceneParams takes 1 as the small melee scene
/// and 0 as the large escape scene.
/// </summary>
public enum eFightMode
{
    ESCAPE = 0,
    MELEE = 1,
}
