/*
 * Loads the game's JSON configuration tables into static fields and serves lookups, scene and
 * camera geometry, fan-shaped sight checks, angle and number conversions, and session teardown and
 * restart. Init must run before any lookup. It fills the config fields and builds the hero-level
 * index and the filter-word list, which GetHeroCfgByKey, IsBuff, GetLoginRewardCfg and
 * ReplaceSpecialWords read. SetSceneParams must run after Init and before ClampInScene or
 * ScenePosTo01, since it sets the scene size and corner fields they use. UI feedback is sent as
 * AppFacade notifications. Message boxes get one string whose title, content, method and button
 * fields are joined with '|'.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using System.Collections;
using PureMVC.Patterns;
using System.IO;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using EatGameMsg;
using System.Linq;
/// <summary>
/// Every member is static except ConvertTo36 and ConvertTo10, which need an instance to call.
/// </summary>
public class GameUtil
{
    public static JsonData m_pSkillCfg;
    public static JsonData m_pSkinCfg;
    public static JsonData m_pBulletCfg;
    public static JsonData m_pBuffCfg;
    public static JsonData m_pHeroCfg;
    public static JsonData m_pItemCfg;
    public static JsonData m_pRankCfg;
    public static JsonData m_pGeneralCfg;
    public static JsonData m_pInvaild_nameCfg;
    public static JsonData m_pMonster_NameCfg;
    public static JsonData m_pObjectCfg;
    public static JsonData m_pLoginRewardCfg;
    /// <summary>
    /// Two-level index of hero rows built by Init: outer key is the row's id, inner key its level.
    /// </summary>
    public static Dictionary<int, Dictionary<int, JsonData>> m_pHerosLevelCfg;
    public static List<int> m_SelectedCardList = new List<int>();

    public static List<string> m_pInvaildNameList;
    public static JsonData m_pLoadingConfig;
    public static JsonData m_pEscapeMode;
    public static JsonData m_pPollution;
    /// <summary>
    /// Scene width and height in world units, set by SetSceneParams; ScenePosTo01 divides by them.
    /// </summary>
    public static float m_fSceneWidth;
    public static float m_fSceneHeight;
    public static int MAX_MAP_X = 6;
    public static int MAX_MAP_Y = 5;
    /// <summary>
    /// Scene corners centred on the origin, set by SetSceneParams and used by ClampInScene; z is
    /// always 0.
    /// </summary>
    public static Vector3 m_vBottomLeft;
    public static Vector3 m_vTopRight;

    public static void    Init()
    {
        // Each call stores the table returned by ConfigMgr; later helpers index these fields
        // directly and assume Init has run.
        m_pSkillCfg = ConfigMgr.instance.LoadConfig("Config/game/common/skill");
        m_pSkinCfg = ConfigMgr.instance.LoadConfig("Config/game/common/skin");
        m_pBuffCfg = ConfigMgr.instance.LoadConfig("Config/game/common/buff");
        m_pHeroCfg = ConfigMgr.instance.LoadConfig("Config/game/common/hero");
        m_pItemCfg = ConfigMgr.instance.LoadConfig("Config/game/common/item");
        m_pRankCfg = ConfigMgr.instance.LoadConfig("Config/game/common/rank");
        m_pLoginRewardCfg = ConfigMgr.instance.LoadConfig("Config/game/common/loginReward");
        // Only the first row of the general table is kept, so m_pGeneralCfg is read as a single
        // object of named settings.
        m_pGeneralCfg = ConfigMgr.instance.LoadConfig("Config/game/common/generalCfg")[0];
        m_pInvaild_nameCfg = ConfigMgr.instance.LoadConfig("Config/game_common/invaild_name");
        m_pMonster_NameCfg = ConfigMgr.instance.LoadConfig("Config/game/common/MonsterName");
        m_pObjectCfg = ConfigMgr.instance.LoadConfig("Config/game/common/object");
        // The config version is stored as an int; UpdateServison sends it to the server.
        PureSingleton<GlobalData>.instance.m_nVersion = (int)(ConfigMgr.instance.LoadConfig("Config/game_common/config_version")[0]);
        m_pLoadingConfig = ConfigMgr.instance.LoadConfig("Config/game/common/loadingtips");
        m_pEscapeMode = ConfigMgr.instance.LoadConfig("Config/game/common/escapeModel");
        m_pPollution = ConfigMgr.instance.LoadConfig("Config/game/common/pollution");
        //角色等级配置
        m_pHerosLevelCfg = new Dictionary<int, Dictionary<int, JsonData>>();
        // Builds the hero index after m_pHeroCfg is loaded. Rows that repeat an id/level pair are
        // ignored, so the first one in table order wins.
        for (int i = 0; i < m_pHeroCfg.Count; i++)
        {
            int iHeroId = (int)m_pHeroCfg[i]["id"];
            if (!m_pHerosLevelCfg.ContainsKey(iHeroId))
                m_pHerosLevelCfg.Add(iHeroId, new Dictionary<int, JsonData>());

            int level = (int)m_pHeroCfg[i]["level"];
            if (!m_pHerosLevelCfg[iHeroId].ContainsKey(level))
            {
                m_pHerosLevelCfg[iHeroId].Add(level, m_pHeroCfg[i]);
            }
        }

        //初始化敏感词
        m_pInvaildNameList = new List<string>();
        // Copies the filtername items into a list, dropping duplicates. This list is what
        // ReplaceSpecialWords scans.
        for (int i = 0; i < m_pInvaild_nameCfg["filtername"].Count; i++)
        {
            string item = (string)m_pInvaild_nameCfg["filtername"][i]["item"];
            if (!m_pInvaildNameList.Contains(item))
                m_pInvaildNameList.Add(item);
        }
        
    }

    /// <summary>
    /// 0 大场景， 1 小场景
    /// </summary>
    /// <param name="mode"></param>
    public static void SetSceneParams(int mode) {
        // Mode 1 reads the size from the general table as doubles; any other mode reads the first
        // escapeModel row as ints.
        if (mode == 1) {
            m_fSceneWidth = (float)(double)m_pGeneralCfg["Scenewidth"];
            m_fSceneHeight = (float)(double)m_pGeneralCfg["Scenehight"];
        } else {
            m_fSceneWidth = (int)m_pEscapeMode[0]["Scenewidth"];
            m_fSceneHeight = (int)m_pEscapeMode[0]["Scenehight"];
        }
        
        // Halving the size centres the scene on the origin. For example, width 40 and height 30
        // give corners (-20,-15) and (20,15).
        Vector2 vec = new Vector2(m_fSceneWidth, m_fSceneHeight)/2;
        m_vBottomLeft = -vec;
        m_vTopRight = vec;
    }


    /// <summary>
    /// 获取燃油补充信息
    /// </summary>
    public static JsonData GetLoginRewardCfg(int day) {
        // Linear search that returns the first row whose days equals day, or null when none
        // matches.
        for(int i = 0;i < m_pLoginRewardCfg.Count;i++) {
            if((int)m_pLoginRewardCfg[i]["days"] == day) {
                return m_pLoginRewardCfg[i];
            }
        }
        return null;
    }

    //设置玩家行为
    public static void OnPlayerEvent(string id)
    {
        // Logs the event id with the current Unix-second stamp from GetTimeStamp and the player
        // GUID as its label.
        DCEvent.onEvent(id, string.Format("time:{0}, GUID:{1}", GetTimeStamp(), PureSingleton<GlobalData>.instance.m_nGUID) );
    }

    public static string HttpGet(string Url)
    {
        return HttpUtil.HttpGet(Url);
    }
    //获取当场场景所有角色
    public static List<Charactor2D> GetAllCharactor()
    {
        // Builds a new list each call, players first and then monsters, so callers may change it
        // freely.
        List<Charactor2D> tmplist = new List<Charactor2D>();
        tmplist.AddRange(MySingleton<PlayerMgr>.instance.GetAllPlayer());
        tmplist.AddRange(MySingleton<MonsterAIMgr>.instance.GetAllMonster());
        return tmplist;
    }
    //查找指定场景角色
    public static Charactor2D FindCharactor(int roleId)
    {
        try {
            // List.Find returns null when no role has this id. The catch only covers exceptions
            // thrown while the lists are gathered.
            Charactor2D charactor2D = GetAllCharactor().Find(delegate (Charactor2D role)
            {
                return role.m_nRoleId == roleId;
            });
            return charactor2D;
        } catch {
            UnityEngine.Debug.LogError("角色ID未找到：" + roleId);
            return null;
        }
    }
    public static Charactor2D FindCharactor(int roleId, int isPlayer)
    {
        // Any positive isPlayer picks the player manager; zero or negative picks the monster
        // manager.
        return FindCharactor(roleId, isPlayer > 0 ? true : false);
    }

    public static Charactor2D FindCharactor(int roleId, bool isPlayer)
    {

        try {
            if (isPlayer) {
                return MySingleton<PlayerMgr>.instance.FindPlayer(roleId);
            } else {
                return MySingleton<MonsterAIMgr>.instance.FindMonster(roleId);
            }
        } catch {
            UnityEngine.Debug.LogError("角色ID未找到：" + roleId);
            return null;
        }
    }

    public static JsonData GetHeroCfgByKey(int key) {
        // The key packs hero id and level as id*1000+level. For example, 101005 gives hero 101,
        // level 5. A missing id or level throws KeyNotFoundException.
        int heroId = key / 1000;
        int level = key % 1000;
        return m_pHerosLevelCfg[heroId][level];
    }

    /// <summary>
    /// Copies recursively and overwrites existing files. A missing source makes it return quietly
    /// without creating the target.
    /// </summary>
    public static void CopyDir(string fromDir, string toDir)
    {
        //判断源目录是否存在
        if (!Directory.Exists(fromDir))
            return;

        //判断目标目录是否存在，如果不存在则创建
        if (!Directory.Exists(toDir))
            Directory.CreateDirectory(toDir);

        //获取源目录中的文件列表
        string[] fileList = Directory.GetFiles(fromDir);

        //遍历文件列表
        foreach (string file in fileList)
        {
            //构造目标路径
            string fileName = Path.GetFileName(file);
            string destFile = Path.Combine(toDir, fileName);

            //拷贝文件
            File.Copy(file, destFile, true);
        }

        //获取源目录中的子目录列表
        string[] dirList = Directory.GetDirectories(fromDir);

        //遍历子目录列表，进行递归调用
        foreach (string dir in dirList)
        {
            string dirName = Path.GetFileName(dir);
            string destDir = Path.Combine(toDir, dirName);
            // Recurses with the matching subfolder on each side, so the whole tree is mirrored at
            // any depth.
            CopyDir(dir, destDir);
        }
    }

    public static void SetEnableCollider(GameObject pObj, bool bValue)
    {
        // GetComponentsInChildren includes the root but skips inactive children, so colliders
        // under inactive objects keep their state.
        Collider[] colliders = pObj.GetComponentsInChildren<Collider>();
        foreach (Collider collider in colliders)
        {
            collider.enabled = bValue;
        }
    }

    public static bool CheckError(bool bError, string msg)
    {
        // Returns false when bError is true, so callers read true as "no error". The message box
        // gets the message plus a stack trace, and the trace is also logged.
        if (bError)
        {
            string trace = new System.Diagnostics.StackTrace().ToString();
            string totalMsg = string.Format("msg:[{0}], trace:[{1}]", msg, trace);
            ShowMsgBox(totalMsg);
            Debug.LogError(trace);
            return false;
        }
        return true;
    }

    public static bool IsBuff(int nBuffId)
    {
        // Buff rows are keyed by the id as a string. type1 1 marks a buff and 2 a debuff; other
        // values make both checks false.
        JsonData buff = m_pBuffCfg[nBuffId.ToString()];
        return (int)buff["type1"] == 1;
    }

    public static bool IsDeBuff(int nBuffId)
    {
        JsonData buff = m_pBuffCfg[nBuffId.ToString()];
        return (int)buff["type1"] == 2;
    }

    public static void SafePlaySound(string sound)
    {
        // Names shorter than two characters, including the empty string, are ignored instead of
        // being sent to SoundMgr.
        if (sound.Length >= 2)
        {
            MySingleton<SoundMgr>.instance.PlayEffectSound(sound);
        }
    }

    public static void SetLayer(GameObject pObj, int nLayer)
    {
        pObj.layer = nLayer;
        // The returned array holds the root and its active descendants, so inactive children keep
        // their old layer.
        Transform[] trans = pObj.GetComponentsInChildren<Transform>();
        foreach (Transform t in trans)
        {
            t.gameObject.layer = nLayer;
        }
    }
    public static Vector3 WorldToUIPoint(Canvas pCanvas, Vector3 worldGoPos)
    {
        //1.使用标准屏幕坐标系  默认相机 （0，0）为左下角
        //第0个摄像机为ui摄像机
        Vector3 screenPos = GameObject.Find("/Main Camera").GetComponent<Camera>().WorldToScreenPoint(worldGoPos);

        // 2.转换到UGUI坐标系 把改坐标从屏幕坐标系世界转换到   pCanvas.worldCamera下
        //  (Screen.width*0.5f, Screen.height*0.5f)为UI摄像机下的左下角坐标
        Vector2 localPos;
        // 这里第三个参数传入UI摄像机
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(pCanvas.transform as RectTransform, screenPos, pCanvas.worldCamera, out localPos))
        {
            // The point is local to the canvas RectTransform. When the screen point can't be
            // mapped onto that plane, Vector3.zero is returned.
            return localPos;
        }
        else
            return Vector3.zero;
    }

    //获取以 1970年1月1日0点0分0秒0毫秒为起点的时间 精确到毫秒单位
    public static double GetMillisecond()
    {
        // Parse gives midnight 1970-1-1 with no time zone, and subtracting it from UtcNow gives
        // UTC milliseconds since that instant.
        System.DateTime Jan1st1970 = System.DateTime.Parse("1970-1-1");
        System.TimeSpan ts = System.DateTime.UtcNow - Jan1st1970;
        return ts.TotalMilliseconds;
    }

    //以1970.1.1 0.0.0为起点到现在经过的秒数，用来做算法种子
    public static int GetTimeStamp()
    {
        // Convert.ToInt32 rounds the fractional seconds to the nearest integer instead of
        // truncating.
        return System.Convert.ToInt32(System.DateTime.UtcNow.Subtract(new System.DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds);
    }


    // 清除游戏数据
    public static void  ClearUpGame()
    {
        // Teardown order: players cleared, battle UI destroyed, message handlers emptied, then the
        // LuaGameMain object destroyed. The handlers are reached through that instance, so they
        // are released before it goes.
        if (MySingleton<PlayerMgr>.instance)
        {
            MySingleton<PlayerMgr>.instance.ClearAllPlayer();
        }
        if (MySingleton<UIBattle>.instance != null)
        {
            GameObject.Destroy(MySingleton<UIBattle>.instance.gameObject);

        }

        // Any exception from the handler cleanup is swallowed, so the final destroy always runs.
        try
        {
            MySingleton<LuaGameMain>.instance.m_MsgHandler.RemoveAllEvent();
            MySingleton<LuaGameMain>.instance.m_MsgHandler.OnDestroy();

            MySingleton<LuaGameMain>.instance.m_BattleMsgHandler.RemoveAllEvent();
            MySingleton<LuaGameMain>.instance.m_BattleMsgHandler.OnDestroy();
        }
        catch
        {

        }
        
        LuaGameMain game = GameObject.FindObjectOfType<LuaGameMain>();
        // DestroyImmediate removes the object at once instead of at the end of the frame.
        if (game != null) GameObject.DestroyImmediate(game.gameObject);

    }

    static IEnumerator LoadScene()
    {

        // Hides the UI root, waits 0.3 seconds, clears the game, then loads GameStart. The
        // completion callback destroys the object named Effect_Connect.
        MySingleton<LuaGameMain>.instance.m_UIRoot.SetActive(false);
        yield return new WaitForSeconds(0.3f);
        ClearUpGame();
        

        UILoading.LoadNewSceneIndependen("GameStart",()=> {
            GameObject connect= GameObject.Find("/Effect_Connect");
            GameObject.DestroyImmediate(connect);
        },null);
    }
    ////重新开局
    public static void ReStart()
    {
        UnityEngine.Debug.Log("RESTART");
        // The effect is named Effect_Connect to match the lookup in LoadScene's callback. It is
        // parented to the main camera and given DontDestroy before the coroutine starts on
        // LuaGameMain.
        GameObject obj = AssetMgr.instance.LoadInstance("Prefabs/Effect/Effect_Connect");
        obj.name = "Effect_Connect";
        obj.transform.parent = Camera.main.transform;
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;
        obj.transform.SetAsLastSibling();
        obj.AddComponent<DontDestroy>();
        MySingleton<LuaGameMain>.instance.StartCoroutine(LoadScene());


    }


    public static void OnDisconnect()
    {
        // Uses the '|' layout from ShowMsgBox, with CS.GameUtil.ReStart() in the method field for
        // the re-login button.
        AppFacade.instance.SendNotification("CMD_SHOW_MSG_BOX", "提示|已断线，请重新登录|CS.GameUtil.ReStart()|重新登录");
    }


    public static bool CheckMouseOnUI()
    {
        if (EventSystem.current)
        {
            // On touch devices with an active touch, only the first touch's finger is checked.
            // Otherwise the mouse pointer is used. Without an EventSystem the result is false.
            if (Input.touchSupported && Input.touchCount > 0)
            {
                return EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId);
            }
            else
            {
                return EventSystem.current.IsPointerOverGameObject();
            }
        }
        return false;
    }
    public static MsgVector3 Vector3ToMsgVector3(Vector3 vec)
    {
        // Copies the three components field by field; MsgVector3ToVector3 does the reverse.
        MsgVector3 result = new MsgVector3();
        result.x = vec.x;
        result.y = vec.y;
        result.z = vec.z;
        return result;
    }
    public static Vector3 MsgVector3ToVector3(MsgVector3 vec)
    {
        Vector3 result = new Vector3(vec.x, vec.y, vec.z);
        return result;
    }


    #region Find
    /// <summary>
    /// 所有子节点里查找，深度优先
    /// </summary>
    public static Transform FindChild(Transform trans, string name)
    {
        // Passing true includes inactive objects, and the root itself is tested first. The first
        // name match in that order is returned.
        Transform[] list = trans.GetComponentsInChildren<Transform>(true);
        foreach (Transform t in list)
        {
            if (t.name == name)
            {
                return t;
            }
        }
        return null;
    }


    /// <summary>
    /// 第二层找节点
    /// </summary>
    public static Transform FindChildOnChild(Transform trans, string name)
    {
        // Only direct children of trans are checked, with no recursion; null when none has the
        // name.
        for (int i = 0; i < trans.transform.childCount; i++)
        {
            var go = trans.transform.GetChild(i).gameObject;
            if (go.name == name)
            {
                return go.transform;
            }
        }
        return null;
    }
    #endregion
    #region Math

    /// <summary>
    /// 获取子弹旋转角度
    /// </summary>
    /// <param name="fAngle"></param>
    /// <param name="bFlip"></param>
    /// <returns></returns>
    public static float GetAngleByFlip(float fAngle, bool bFlip)
    {
        //如果模型翻转，需要把发射角度转一下
        if (bFlip)
        {
            // Mirrors angles in (90,360) across the vertical axis: 120 becomes 60 and 270 becomes
            // -90. Angles up to 90, and 360 itself, pass through.
            if (fAngle > 90 && fAngle < 360)
            {
                fAngle = 180 - fAngle;
            }
            return fAngle;
        }
        return fAngle;
    }



    public static float GetAngleByFlip2(float fAngle, bool bFlip)
    {
        if (bFlip)
        {
            // Flip table traced: 0→180, 30→150, -30→240, 180→0, 120→60, 200→-20. Exactly 90, -90,
            // and values at or beyond ±270 are returned unchanged.
            if (fAngle == 0)
            {
                fAngle += 180;
            }
            else if (fAngle > 0 && fAngle < 90)
            {
                fAngle = 180 - fAngle;
            }
            else if (fAngle > -90 && fAngle < 0)
            {
                fAngle += 180 + 90;
            }
            else if (fAngle == 180)
            {
                fAngle = 0;
            }
            else if (fAngle > 90 && fAngle < 180)
            {
                fAngle = 180 - fAngle;
            }

            // 骨骼那边转了要改变90度
            else if (fAngle > 180 && fAngle < 180 + 90)
            {
                fAngle = 180 - fAngle;
            }

            return fAngle;
        }
        return fAngle;
    }

    //求两个矢量的夹角
    public static float FromToAngle(Vector3 from, Vector3 to)
    {
        // Vector3.Angle is unsigned (0..180). When the cross product points along -z, the turn is
        // clockwise in the xy plane and becomes 360-angle. For example, right to down gives 90,
        // then 270.
        float angle = Vector3.Angle(from, to);

        // Parallel vectors have a zero cross product, which normalizes to zero, so they keep the
        // unsigned angle.
        if (Mathf.Approximately(Vector3.Cross(from, to).normalized.z, -1))
        {
            angle = 360 - angle;
        }
        return angle;
    }

    ///<summary>
    ///将角度固定在-180 ~ 180 之间
    ///</summary>
    public static float Clamp180(float degree)
    {
        // Brings the angle into (-180,180] by steps of 360: 190 gives -170, -180 gives 180, and
        // 540 gives 180.
        if (degree > 180)
        {
            return Clamp180(degree - 360);
        }
        if (degree <= -180)
        {
            return Clamp180(degree + 360);
        }
        return degree;
    }
    //世界坐标转屏幕坐标
    public static Vector3 WorldToScreenPos0To1(Vector3 v)
    {
        Camera cam = GameObject.Find("/Main Camera").GetComponent<Camera>();
        Vector3 screenPos = cam.WorldToScreenPoint(v);
        // Dividing by the screen size gives fractions from 0 to 1 for on-screen points; z is
        // dropped.
        screenPos.x = screenPos.x / Screen.width;
        screenPos.y = screenPos.y / Screen.height;
        screenPos.z = 0;
        return screenPos;
    }
    /// <summary>
    /// 在扇形范围内找人
    /// </summary>
    /// <param name="allEnemys">所有敌人</param>
    /// <param name="_radius">扇形半径</param>
    /// <param name="_angle">扇形角度</param>
    /// <returns>扇形范围内的人</returns>
    public static Dictionary<Charactor2D, float> CheckInSightEnemy(Charactor2D self, List<Charactor2D> allEnemys, float _radius, float _angle)
    {

        // Facing is the model holder's right axis flattened to the xy plane. Distance is measured
        // from the child SphereCollider's position to each enemy's transform.
        Vector3 roleRight = self.m_pModelHolder.transform.right;
        roleRight.z = 0;

        SphereCollider sphere = self.transform.GetComponentInChildren<SphereCollider>();

        Dictionary<Charactor2D, float> _charactor2Ds = new Dictionary<Charactor2D, float>();
        // Each enemy goes into the dictionary once with its distance. allEnemys must not repeat an
        // entry, since Dictionary.Add throws on a repeated key.
        foreach (Charactor2D enemy in allEnemys)
        {
            if (enemy == self)
                continue;

            Vector3 targetDir = enemy.transform.position - sphere.transform.position;
            float distance = targetDir.magnitude;
            if (distance > _radius)
                continue;

            //在探测范围内
            // x是向量a的x轴坐标，y是向量a的y轴坐标，z是向量a的z轴坐标
            //夹角θ=arctan(x/z)＝arccos[y/√（x²＋y²＋z²)]＝arccot(y/√（x²＋z²))
            float angle = Vector3.Angle(roleRight, targetDir);

            // Targets outside the half angle get a second test. A ray is cast along the fan edge
            // on the target's side, and the target counts only if the first collider hit belongs
            // to it. This catches bodies that straddle the edge.
            if (angle > _angle / 2)
            {
                //在扇形角度外
                //这里通过叉乘判断敌人是在本角色的左侧还是右侧  
                float sign = Mathf.Sign(Vector3.Cross(roleRight, targetDir).z);

                //然后用rotateZ去旋转轴 得到射线的方向
                float radin = _angle / 2 * sign * Mathf.Deg2Rad;
                //转换为弧度 × Mathf.Deg2Rad 度×π/180=弧度
                Vector3 rayDir = new Vector3();

                float sin = Mathf.Sin(radin);
                float cos = Mathf.Cos(radin);


                // Standard 2D rotation of the facing by ±half the fan angle. With a 90 degree fan
                // facing (1,0) and a target to the upper left, the ray points at 45 degrees.
                rayDir.x = cos * roleRight.x - sin * roleRight.y;
                rayDir.y = sin * roleRight.x + cos * roleRight.y;

                Ray ray = new Ray(sphere.transform.position, rayDir);
                RaycastHit hit;
                // The ray has unlimited length and no layer mask. When it hits nothing, the target
                // is left out.
                if (Physics.Raycast(ray, out hit))
                {
                    Charactor2D hitEnemy = hit.collider.GetComponent<Charactor2D>();
                    if (hitEnemy != enemy)
                        continue;
                    _charactor2Ds.Add(enemy, distance);
                }
            }
            else
            {
                _charactor2Ds.Add(enemy, distance);
            }
        }
        return _charactor2Ds;
    }


    /// <summary>
    /// 在扇形范围内找人
    /// </summary>
    /// <param name="self">自身</param>
    /// <param name="_radius">扇形半径</param>
    /// <param name="_angle">扇形角度</param>
    /// <returns>扇形范围内的人</returns>
    public static List<Charactor2D> CheckInSightEnemy(Charactor2D self, float _radius, float _angle)
    {

        Vector3 roleRight = self.m_pModelHolder.transform.right;
        roleRight.z = 0;

        SphereCollider sphere = self.transform.GetComponentInChildren<SphereCollider>();
        // Uses the child SphereCollider's position as the fan centre for the overlap-based
        // overload.
        return CheckInSightEnemy(self, sphere.transform.position, _radius, _angle);
    }


    /// <summary>
    /// 在扇形范围内找人
    /// </summary>
    /// <param name="self">自身</param>
    /// <param name="_radius">扇形半径</param>
    /// <param name="_angle">扇形角度</param>
    /// <returns>扇形范围内的人</returns>
    public static List<Charactor2D> CheckInSightEnemy(Charactor2D self,Vector3 sweepCenter, float _radius, float _angle)
    {

        Vector3 roleRight = self.m_pModelHolder.transform.right;
        roleRight.z = 0;

        // Unlike the dictionary overload, OverlapSphere tests collider bounds, so a character
        // whose collider touches the radius counts even if its centre lies farther out.
        Collider[] overlaps = Physics.OverlapSphere(sweepCenter, _radius);
        List<Charactor2D> _charactor2Ds = new List<Charactor2D>();
        foreach(var overlap in overlaps)
        {
            // Only colliders with a Rigidbody are kept, and the Charactor2D is read from that
            // Rigidbody's object rather than the collider's.
            if (!overlap.attachedRigidbody)
                continue;
            //第一步判断是不是人
            var enemy = overlap.attachedRigidbody.GetComponent<Charactor2D>();
            if (!enemy)
                continue;

            if (enemy == self)
                continue;

            Vector3 targetDir = enemy.transform.position - sweepCenter;

            //在探测范围内
            // x是向量a的x轴坐标，y是向量a的y轴坐标，z是向量a的z轴坐标
            //夹角θ=arctan(x/z)＝arccos[y/√（x²＋y²＋z²)]＝arccot(y/√（x²＋z²))
            float angle = Vector3.Angle(roleRight, targetDir);

            // Same edge test as the dictionary overload: outside the half angle, the edge ray's
            // first hit must be this enemy.
            if (angle > _angle / 2)
            {
                //在扇形角度外
                //这里通过叉乘判断敌人是在本角色的左侧还是右侧  
                float sign = Mathf.Sign(Vector3.Cross(roleRight, targetDir).z);

                //然后用rotateZ去旋转轴 得到射线的方向
                float radin = _angle / 2 * sign * Mathf.Deg2Rad;
                //转换为弧度 × Mathf.Deg2Rad 度×π/180=弧度
                Vector3 rayDir = new Vector3();

                float sin = Mathf.Sin(radin);
                float cos = Mathf.Cos(radin);


                rayDir.x = cos * roleRight.x - sin * roleRight.y;
                rayDir.y = sin * roleRight.x + cos * roleRight.y;

                Ray ray = new Ray(sweepCenter, rayDir);
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit))
                {
                    Charactor2D hitEnemy = hit.collider.GetComponent<Charactor2D>();
                    if (hitEnemy != enemy)
                        continue;
                    _charactor2Ds.Add(enemy);
                }
            }
            else
            {
                _charactor2Ds.Add(enemy);
            }
        }
        return _charactor2Ds;
    }
    // 查找扇形范围内碰撞器
    public static List<Collider> CheckInSightColliders(Charactor2D self, float _radius, float _angle)
    {
        // front direction
        Vector3 roleRight = self.m_pModelHolder.transform.right;
        roleRight.z = 0;

        SphereCollider sphere = self.transform.GetComponentInChildren<SphereCollider>();
        // Returns null, not an empty list, when self has no child SphereCollider.
        if (!sphere)
            return null;

        Collider[] overlaps = Physics.OverlapSphere(sphere.transform.position, _radius);
        int layer = LayerMask.NameToLayer("Enemy");
        List<Collider> collider2Ds = new List<Collider>();


        foreach (Collider overlap in overlaps)
        {
            // Every overlapping collider on any layer is tested against the fan; the list keeps
            // overlap order.
            if (CheckColliderInFan(overlap,sphere.transform.position, roleRight, _angle))
                collider2Ds.Add(overlap);
        }
        return collider2Ds;
    }




    private static bool CheckColliderInFan(
        Collider _collider,
        Vector3 _fanCenter,
        Vector3 _fanDir,
        float _angle)
    {
        // Checks direction only; the radius is handled by the caller. The angle is measured from
        // the fan centre to the collider's transform.
        Vector3 targetDir = _collider.transform.position - _fanCenter;
        float angle = Vector3.Angle(_fanDir, targetDir);

        if (angle > _angle / 2)
        {
            //在扇形角度外
            //这里通过叉乘判断敌人是在本角色的左侧还是右侧  
            float sign = Mathf.Sign(Vector3.Cross(_fanDir, targetDir).z);

            //然后用rotateZ去旋转轴 得到射线的方向
            float radin = _angle / 2 * sign * Mathf.Deg2Rad;
            //转换为弧度 × Mathf.Deg2Rad 度×π/180=弧度
            Vector3 rayDir = new Vector3();

            float sin = Mathf.Sin(radin);
            float cos = Mathf.Cos(radin);


            rayDir.x = cos * _fanDir.x - sin * _fanDir.y;
            rayDir.y = sin * _fanDir.x + cos * _fanDir.y;

            Ray ray = new Ray(_fanCenter, rayDir);
            RaycastHit hit;
            // The edge ray only sees the Default layer, so colliders on other layers pass only
            // when they lie fully inside the half angle.
            if (Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("Default")))
            {
                Collider hitCollider = hit.collider;
                if (hitCollider != _collider)
                    return false;
                return true;

            }
        }
        else
        {
            return true;
        }
        return false;


    }


    /// <summary>
    /// 碰撞器是否在扇形范围内
    /// </summary>
    public static bool CheckColliderInFan(
        Collider _collider, 
        Vector3 _fanCenter,
        float _fanRadius, 
        Vector3 _fanDir,
        float _angle)
    {
        Collider[] overlaps = Physics.OverlapSphere(_fanCenter, _fanRadius);
        // Uses LINQ Contains on the overlap array to apply the radius before the angle test.
        if (!overlaps.Contains(_collider))
            return false;
        

        return CheckColliderInFan(_collider, _fanCenter, _fanDir, _angle);
    }


    #endregion


    /// <summary>
    /// 返回 时间  分钟 数
    /// </summary>
    public static string GetTimeFormat(float time)
    {
        // Negative times show as 00:00. Minutes are not wrapped into hours: 125.7 gives "02:05"
        // and 3600 gives "60:00".
        if (time < 0)
        {
            time = 0;
        }

        int minutes = (int)(time / 60); //分钟数
        int seconds = (int)time % 60; //秒数
         
        return (minutes < 10 ? "0" : string.Empty) + minutes + ":" + (seconds < 10 ? "0" : string.Empty) + seconds;
    }

    //x，z为场景大小，家族长方形对角线两端点， 检测坐标是否在场景范围内
    public static Vector3 ClampInScene(Vector3 pos)
    {
        // Clamps x and y to the corners from SetSceneParams and leaves z untouched.
        Vector3 result = pos;
        if (pos.x < m_vBottomLeft.x)
        {
            result.x = m_vBottomLeft.x;
        }else if (pos.x > m_vTopRight.x)
        {
            result.x = m_vTopRight.x;
        }
        if (pos.y < m_vBottomLeft.y)
        {
            result.y = m_vBottomLeft.y;
        }
        else if (pos.y > m_vTopRight.y)
        {
            result.y = m_vTopRight.y;
        }
        return result;
    }

    //点是否在相机内
    public static bool PointInCamera(Vector3 pos)
    {
        // Resolves the camera by the root path "/Main Camera" on every call.
        Camera cam = GameObject.Find("/Main Camera").GetComponent<Camera>();
        return PointInCamera(pos, cam);
    }

    public static Vector3 GetCameraExtents(Camera cam)
    {
        // Screen corners projected at depth 0 give the view's world rectangle. Half its size is
        // the extent, which is only meaningful when that rectangle is uniform, as with an
        // orthographic camera.
        Vector3 camMin = cam.ScreenToWorldPoint(Vector3.zero);
        Vector3 camMax = cam.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height));

        Vector3 camExtents = camMax - camMin;
        camExtents /= 2.0f;

        return camExtents;
    }

    public static bool PointInCamera(Vector3 pos, Camera cam)
    {
        Vector3 camMin = cam.ScreenToWorldPoint(Vector3.zero);
        // Only x and y are compared, with both edges inclusive; the point's depth is ignored.
        if (pos.x < camMin.x)
            return false;
        if (pos.y < camMin.y)
            return false;

        Vector3 camMax = cam.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height));
        if (pos.x > camMax.x)
            return false;
        if (pos.y > camMax.y)
            return false;

        return true;
    }
    //线段相交
    public static bool InterSectOfTwoSegment(Vector3 lp1, Vector3 lp2, Vector3 rp1, Vector3 rp2)
    {
        // Straddle test: each segment's endpoints must lie on opposite sides of the other's line.
        // Cross products on opposite sides point opposite ways, so their dot product is negative.
        Vector3 lpDir1 = lp1 - lp2;
        lpDir1 = lpDir1.normalized;

        Vector3 lpDir2 = rp1 - lp1;
        lpDir2 = lpDir2.normalized;

        Vector3 lpDir3 = rp2 - lp1;
        lpDir3 = lpDir3.normalized;

        Vector3 dirResult1 = Vector3.Cross(lpDir1, lpDir2);
        Vector3 dirResult2 = Vector3.Cross(lpDir1, lpDir3);

        // A zero dot product, as when an endpoint lies on the other line, does not reject the
        // pair.
        if (Vector3.Dot(dirResult1, dirResult2) > 0)
            return false;

        Vector3 rpDir1 = rp1 - rp2;
        rpDir1 = rpDir1.normalized;

        Vector3 rpDir2 = lp1 - rp1;
        rpDir2 = rpDir2.normalized;

        Vector3 rpDir3 = lp2 - rp1;
        rpDir3 = rpDir3.normalized;

        // Example: (0,0)-(2,0) against (1,-1)-(1,1). Both tests give opposite z crosses, so the
        // result is true.
        Vector3 dirResult3 = Vector3.Cross(rpDir1, rpDir2);
        Vector3 dirResult4 = Vector3.Cross(rpDir1, rpDir3);
        if (Vector3.Dot(dirResult3, dirResult4) > 0)
        {
            return false;
        }
        Debug.Log("<color=lime>InterSectOfTwoSegment 线段相交</color>");
        return true;
    }

    public static float GetScale(Transform root)
    {
        // Multiplies localScale.x up to the root, for example 2 under a 0.5 parent gives 1. Other
        // axes are ignored.
        float scale = root.localScale.x;

        Transform parent = root.parent;
        while (parent)
        {
            scale *= parent.localScale.x;
            parent = parent.parent;
        }

        return scale;
    }

    public static Vector3 GetRealOffset(Vector3 offset, Vector3 dir)
    {
        // Rotates offset by dir's counterclockwise angle from the x axis. With dir (0,1), offset
        // (1,0) becomes (0,1); z is always 0.
        float fAngle = FromToAngle(Vector3.right, dir);
        float radin = fAngle * Mathf.Deg2Rad;
        float sin = Mathf.Sin(radin);
        float cos = Mathf.Cos(radin);

        Vector3 result = Vector3.zero;
        result.x = offset.x * cos + offset.y * (-sin);
        result.y = offset.x * sin + offset.y * cos;
        return result;
    }








    const string X36 = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
    /// <summary>
    /// Repeated division by 36 prepends digits from the table. For example, 71 gives remainder 35
    /// ('Z') and then 1, so "1Z". A negative value returns an empty string.
    /// </summary>
    public string ConvertTo36(int val)
    {
        string rs = string.Empty;
        while (val >= 36)
        {
            int code = val % 36;
            rs = X36[code] + rs;
            val /= 36;
        }
        if (val >= 0)
        {
            rs = X36[val] + rs;
        }
        return rs;
    }

    public int ConvertTo10(string str)
    {
        int rs = 0;
        int len = str.Length;
        for (int i = len; i > 0; i--)
        {
            // Each character's table index is weighted by 36 to the power of its place from the
            // right: "1Z" gives 35 + 1*36 = 71. Only uppercase letters are in the table.
            rs += X36.IndexOf(str[i - 1]) * System.Convert.ToInt32(System.Math.Pow(36, len - i));
        }
        return rs;
    }

    /// <summary>
    /// 获取时间戳的36进数
    /// </summary>
    /// <returns></returns>
    public static string GetTickBy36()
    {
        // Splits the local-time tick digits in two so each half fits Convert.ToInt32. For example,
        // an 18-digit tick gives two 9-digit halves, each converted to base 36 and joined with no
        // separator.
        string tick = System.DateTime.Now.Ticks.ToString();
        int cutIndex = tick.Length / 2;
        string firstHalf = tick.Substring(0, cutIndex);
        string secondHalf = tick.Substring(cutIndex, tick.Length - cutIndex);
        string result = DToAny(System.Convert.ToInt32(firstHalf), 36) + DToAny(System.Convert.ToInt32(secondHalf), 36);
        return result;
    }

    #region 进制转换
    /// <summary>
    /// 10 进制转任意进制（16  转 2, 8, 36 ）
    /// </summary>
    /// <param name="value">10进制范围类型int</param>                            
    /// <param name="radix">需要转化的进制</param> 
    /// <returns>可以返回任何进制的字符串 S</returns>   
    public static string DToAny(long value, int radix)
    {
        // Digits come from the same table as X36, so radix can be at most 36. For example, 255 in
        // radix 16 gives "FF", and 0 gives "0".
        string X36 = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
        long IntPart;
        double DotPart;
        string IntDigits = string.Empty;
        string DotDigits = string.Empty;
        IntPart = value;
        DotPart = value - IntPart;
        if (IntPart == 0)
        {
            IntDigits = "0";
        }

        while (IntPart != 0)
        {
            IntDigits = X36[(int)IntPart % radix] + IntDigits;
            IntPart = IntPart / radix;
        }

        for (int i = 0; i < 7; i++)
        {
            if (DotPart == 0)
            {
                break;
            }
            else
            {
                DotDigits = DotDigits + X36[(int)(DotPart * radix)];
                DotPart = DotPart * radix - (int)(DotPart * radix);
            }
        }

        if (DotDigits == string.Empty)
        {
            return IntDigits;
        }
        else
        {
            return IntDigits + "." + DotDigits;
        }
    }
    #endregion

    /// <summary>
    /// 回到主大厅(清理所有介面， 重置连接)
    /// </summary>
    public static void ReturnToMainHall()
    {
        MySingleton<SoundMgr>.instance.StopBgSound();
        // Destroys the UI root's children from the last one back, keeping any whose name contains
        // "GM".
        for (int i = MySingleton<LuaGameMain>.instance.m_UIRoot.transform.childCount-1; i >= 0; i--)
        {
            GameObject go = MySingleton<LuaGameMain>.instance.m_UIRoot.transform.GetChild(i).gameObject;
            //有GM的不还回
            if (go.name.Contains("GM"))
                continue;
            GameObject.Destroy(go);
        }
        // After the UI, battle events are dropped and the socket is closed before the battle
        // server connection is requested again. Event "7" is then logged.
        MySingleton<LuaGameMain>.instance.m_BattleMsgHandler.RemoveAllEvent();
        MySingleton<LuaGameMain>.instance.m_BattleMsgHandler.CloseSocket();
        //断开并重连Battle服务器
        AppFacade.instance.SendNotification("CMD_CONNECT_BATTLE_SERVER");


        //行为记录
        OnPlayerEvent("7");

    }

    public static void ShowTips(string tips) {
        AppFacade.Instance.SendNotification("CMD_UITIPS_SHOW", tips);
    }


    /// <summary>
    /// 公用提示框
    /// </summary>
    /// <param name="content"></param>
    /// <param name="title"></param>
    /// <param name="methodName"></param>
    /// <param name="btnText"></param>
    public static void ShowMsgBox(string content, string title = "提示", string methodName = "", string btnText = "确定")
    {
        // The four fields are joined with '|', so a '|' inside any argument adds a field.
        AppFacade.instance.SendNotification("CMD_SHOW_MSG_BOX", title + "|" + content + "|" + methodName + "|" + btnText);
    }

    /// <summary>
    /// 替换敏感词
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    public static string ReplaceSpecialWords(string str)
    {
        // Each filter word is replaced with "***" whatever its length: "abcd" with "bc" becomes
        // "a***d". Later words are matched against text already changed by earlier ones.
        for (int i = 0; i < m_pInvaildNameList.Count; i++)
        {
            string word = m_pInvaildNameList[i];
            if (string.IsNullOrEmpty(word))
                continue;
            if (str.Contains(word))
            {
                string destString = string.Empty;
                destString = "***";
                str = str.Replace(word, destString);
            }
        }

        return str;
    }


    public static Sprite GetSprite(string path)
    {

        Sprite tex = AssetMgr.instance.LoadRes(path, typeof(Sprite)) as Sprite;
        // A failed load shows the error box but still returns null to the caller.
        CheckError(tex == null, "无法加载 sprite, 路径： " + path);
        return tex;
    }

    public static void DestroyAllChild(Transform parent)
    {
        // Looping forward works because Destroy takes effect at the end of the frame, so
        // childCount and indices stay fixed during the loop.
        for (int i = 0; i < parent.childCount; i++)
        {
            GameObject.Destroy(parent.GetChild(i).gameObject);
        }
    }

    public static void UpdateServison()
    {
        string url = string.Empty;

        try
        {
            // Sends the config version loaded by Init. A request exception shows the
            // download-failure box and stops.
            url = HttpGet(PureSingleton<GlobalData>.instance.m_ServerUrl + "check_update.php?ver=" + PureSingleton<GlobalData>.instance.m_nVersion);
        }
        catch (System.Exception)
        {
            ShowMsgBox("下载失败，请到官网下载");
            return;
        }

        if (url.Contains("http://"))
        {
            UIUpdateServison p = UIUpdateServison.Show();
            p.StartUpdate(url);
        }
    }

    public static void InitVoice()
    {
        // Frequency and compression are set on every call. The first-run recording step runs only
        // while PlayerPrefs lacks the InitVoice key.
        VoiceMgr.instance.Init();
        VoiceMgr.instance.m_RecordFrequency = 8000;
        VoiceMgr.instance.m_bUseCompress = true;
        if (PlayerPrefs.HasKey("InitVoice"))
            return;
        VoiceMgr.instance.StartRecord(1, null);
        PureSingleton<LocalDataMgr>.instance.SetString("InitVoice", "yes");
    }

    public static Vector3 ScenePosTo01(Vector3 worldPos)
    {
        // The Vector2 result is widened to a Vector3 with z 0.
        return ScenePosTo01(worldPos, Vector3.zero);
    }
    /// <summary>
    /// 世界坐标转  -0.5 - 0.5 坐标
    /// </summary>
    /// <param name="worldPos"></param>
    /// <returns></returns>
    public static Vector2 ScenePosTo01(Vector3 worldPos, Vector3 offset)
    {
        worldPos -= offset;

        Vector2 destPos = Vector3.zero;

        // Shifts by half the scene size, then divides by it, so scene points map to 0..1. With
        // width 40, x -20, 0 and 20 give 0, 0.5 and 1; points outside the scene fall beyond that
        // range.
        destPos.x = (worldPos.x + m_fSceneWidth / 2) / m_fSceneWidth;
        destPos.y = (worldPos.y + m_fSceneHeight / 2) / m_fSceneHeight;

        return destPos;
    }
    // 半角转全角：
    public static string ToSBC(string input)
    {
        // 半角转全角：
        char[] c = input.ToCharArray();
        for (int i = 0; i < c.Length; i++)
        {
            // Space (32) becomes the ideographic space 12288. Other codes below 127 move up by
            // 65248, so 'A' (65) becomes 65313.
            if (c[i] == 32)
            {
                c[i] = (char)12288;
                continue;
            }
            if (c[i] < 127)
                c[i] = (char)(c[i] + 65248);
        }
        return new string(c);
    }

    /// <summary>
    /// 全角转半角
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    public static string ToDBC(string input)
    {
        char[] c = input.ToCharArray();
        for (int i = 0; i < c.Length; i++)
        {
            // Reverses ToSBC for 12288 and for codes 65281 to 65374, giving back 33 to 126. Codes
            // below 32 that ToSBC shifted are outside this range and stay changed.
            if (c[i] == 12288)
            {
                c[i] = (char)32;
                continue;
            }
            if (c[i] > 65280 && c[i] < 65375)
                c[i] = (char)(c[i] - 65248);
        }
        return new string(c);
    }
}
