/*
 * Validates single rows of JSON config tables, with one static Check method per table reading
 * fields from a LitJson JsonData in a fixed order. Every method first reads the string field key
 * and parses it to int, then checks integer, float or '|'-list fields against table-specific lower
 * bounds. On the first failing field it calls LogErrorMsg, which writes a Unity error, and returns
 * false. True means every field that method checks has passed. The methods keep no state, so they
 * can be called in any order and any number of times.
 */
using LitJson;
using System;
using UnityEngine;

/// <summary>
/// Each Check method validates one row of a data table. It returns false at the first bad field
/// after logging it, so later fields in that row go unchecked.
/// </summary>
public class ConfigUtil
{
    /// <summary>
    /// Key and id both accept 0, and only negative values fail. A row {"key":"7","id":-1} passes
    /// the key check and fails at id, and the logged message carries table ai, field id and the
    /// value 7, which is the row key.
    /// </summary>
    public static bool CheckAiConfig(JsonData item)
    {
        const string tableName = "ai";
        string keyName = string.Empty;

        // "key" is stored as a JSON string and parsed, while "id" is read as a JSON number.
        // Non-numeric key text makes int.Parse throw instead of returning false.
        keyName = "key";
        // Text beyond the int range, such as "3000000000", makes int.Parse throw an
        // OverflowException rather than failing the check. Text like "-5" parses to -5 and is then
        // rejected on the next line.
        int key = int.Parse((string)item[keyName]);
        if (key < 0) { LogErrorMsg(tableName, keyName, key + string.Empty); return false; }

        keyName = "id";
        int id = (int)item[keyName];
        if (id < 0) { LogErrorMsg(tableName, keyName, key + string.Empty); return false; }
        return true;
    }

    /// <summary>
    /// CheckSkillConfig, CheckItemConfig, CheckMonsterNameConfig, CheckPerformanceConfig,
    /// CheckRankConfig, CheckSkinConfig and CheckBuffConfig run the same key and id checks as
    /// CheckAiConfig. Only the table name passed to LogErrorMsg differs.
    /// </summary>
    public static bool CheckSkillConfig(JsonData item)
    {
        const string tableName = "skill";
        string keyName = string.Empty;

        keyName = "key";
        int key = int.Parse((string)item[keyName]);
        if (key < 0) { LogErrorMsg(tableName, keyName, key + string.Empty); return false; }

        keyName = "id";
        int id = (int)item[keyName];
        if (id < 0) { LogErrorMsg(tableName, keyName, key + string.Empty); return false; }
        return true;
    }

    /// <summary>
    /// Only the key is checked here. Any id field in the row is never read, so a negative id cannot
    /// make this method return false.
    /// </summary>
    public static bool CheckInvalidNameConfig(JsonData item)
    {
        const string tableName = "invaild_name";
        string keyName = string.Empty;

        keyName = "key";
        int key = int.Parse((string)item[keyName]);
        if (key < 0) { LogErrorMsg(tableName, keyName, key + string.Empty); return false; }

        return true;
    }

    public static bool CheckItemConfig(JsonData item)
    {
        const string tableName = "item";
        string keyName = string.Empty;

        keyName = "key";
        int key = int.Parse((string)item[keyName]);
        if (key < 0) { LogErrorMsg(tableName, keyName, key + string.Empty); return false; }

        keyName = "id";
        int id = (int)item[keyName];
        if (id < 0) { LogErrorMsg(tableName, keyName, key + string.Empty); return false; }
        return true;
    }

    public static bool CheckMonsterNameConfig(JsonData item)
    {
        const string tableName = "MonsterName";
        string keyName = string.Empty;

        keyName = "key";
        int key = int.Parse((string)item[keyName]);
        if (key < 0) { LogErrorMsg(tableName, keyName, key + string.Empty); return false; }

        keyName = "id";
        int id = (int)item[keyName];
        if (id < 0) { LogErrorMsg(tableName, keyName, key + string.Empty); return false; }
        return true;
    }

    /// <summary>
    /// Checks key, then id, then Profession. The row is rejected at the first of these that fails.
    /// </summary>
    public static bool CheckNPCConfig(JsonData item)
    {
        const string tableName = "npc";
        string keyName = string.Empty;

        keyName = "key";
        int key = int.Parse((string)item[keyName]);
        if (key < 0) { LogErrorMsg(tableName, keyName, key + string.Empty); return false; }

        keyName = "id";
        int id = (int)item[keyName];
        if (id < 0) { LogErrorMsg(tableName, keyName, key + string.Empty); return false; }
        // Profession holds a '|'-separated list. It must be non-empty with no leading or trailing
        // '|', so a split yields no empty first or last entry. "3|5" passes, "3|5|" fails, and
        // "3||5" still passes.
        keyName = "Profession";
        // The (string) cast needs Profession stored as a JSON string in the data. A '|' list such
        // as "3|5" has to be quoted to be read here at all.
        string Profession = (string)item[keyName];
        if (string.IsNullOrEmpty(Profession) || Profession.StartsWith("|") || Profession.EndsWith("|")) { LogErrorMsg(tableName, keyName, key + string.Empty); return false; }

        return true;
    }

    public static bool CheckPerformanceConfig(JsonData item)
    {
        const string tableName = "performance";
        string keyName = string.Empty;

        keyName = "key";
        int key = int.Parse((string)item[keyName]);
        if (key < 0) { LogErrorMsg(tableName, keyName, key + string.Empty); return false; }

        keyName = "id";
        int id = (int)item[keyName];
        if (id < 0) { LogErrorMsg(tableName, keyName, key + string.Empty); return false; }
        return true;
    }

    public static bool CheckRankConfig(JsonData item)
    {
        const string tableName = "rank";
        string keyName = string.Empty;

        keyName = "key";
        int key = int.Parse((string)item[keyName]);
        if (key < 0) { LogErrorMsg(tableName, keyName, key + string.Empty); return false; }

        keyName = "id";
        int id = (int)item[keyName];
        if (id < 0) { LogErrorMsg(tableName, keyName, key + string.Empty); return false; }
        return true;
    }

    public static bool CheckSkinConfig(JsonData item)
    {
        const string tableName = "skin";
        string keyName = string.Empty;

        keyName = "key";
        int key = int.Parse((string)item[keyName]);
        if (key < 0) { LogErrorMsg(tableName, keyName, key + string.Empty); return false; }

        keyName = "id";
        int id = (int)item[keyName];
        if (id < 0) { LogErrorMsg(tableName, keyName, key + string.Empty); return false; }
        return true;
    }

    public static bool CheckBuffConfig(JsonData item)
    {
        const string tableName = "buff";
        string keyName = string.Empty;

        keyName = "key";
        int key = int.Parse((string)item[keyName]);
        if (key < 0) { LogErrorMsg(tableName, keyName, key + string.Empty); return false; }

        keyName = "id";
        int id = (int)item[keyName];
        if (id < 0) { LogErrorMsg(tableName, keyName, key + string.Empty); return false; }
        return true;
    }

    /// <summary>
    /// Checks four fields in order: key, id, surprisedfishiID and npcID. Every failure here logs
    /// the row key, not the offending field's value.
    /// </summary>
    public static bool CheckCombatcontrol(JsonData item)
    {
        const string tableName = "Combatcontrol";
        string keyName = string.Empty;

        keyName = "key";
        int key = int.Parse((string)item[keyName]);
        if (key < 0) { LogErrorMsg(tableName, keyName, key + string.Empty); return false; }

        keyName = "id";
        int id = (int)item[keyName];
        if (id < 0) { LogErrorMsg(tableName, keyName, key + string.Empty); return false; }

        keyName = "surprisedfishiID";
        int surprisedfishiID = (int)item[keyName];
        // surprisedfishiID follows the same bound as id. A value of 0 passes, and -1 fails.
        if (surprisedfishiID < 0) { LogErrorMsg(tableName, keyName, key + string.Empty); return false; }

        // npcID follows the same '|'-list rule as Profession: non-empty, not starting or ending
        // with '|'.
        keyName = "npcID";
        string npcID = (string)item[keyName];
        if (string.IsNullOrEmpty(npcID) || npcID.StartsWith("|") || npcID.EndsWith("|")) { LogErrorMsg(tableName, keyName, key + string.Empty); return false; }

        return true;
    }

    /// <summary>
    /// Checks nine fields in order: key, id, level, model, life, damage, damageexperience, size and
    /// speed. Every numeric field accepts 0 and rejects negatives, and model must be a non-empty
    /// string.
    /// </summary>
    public static bool CheckHeroConfig(JsonData item)
    {
        const string tableName = "hero";
        string keyName = string.Empty;

        // Unlike the other tables, this method logs the offending field's own value rather than
        // the row key.
        keyName = "key";
        int key = int.Parse((string)item[keyName]);
        if (key < 0) { LogErrorMsg(tableName, keyName, key + string.Empty); return false; }

        keyName = "id";
        int id = (int)item[keyName];
        if (id < 0) { LogErrorMsg(tableName, keyName, id + string.Empty); return false; }

        keyName = "level";
        int level = (int)item[keyName];
        if (level < 0) { LogErrorMsg(tableName, keyName, level + string.Empty); return false; }

        keyName = "model";
        string model = (string)item[keyName];
        // model is the only non-numeric field this method checks. A null value and an empty string
        // both fail here.
        if (string.IsNullOrEmpty(model)) { LogErrorMsg(tableName, keyName, model); return false; }

        keyName = "life";
        int life = (int)item[keyName];
        if (life < 0) { LogErrorMsg(tableName, keyName, life + string.Empty); return false; }

        keyName = "damage";
        // LitJson holds a whole-number JSON value such as 5 as an int, not a double, so it does
        // not pass this cast. Float fields therefore need a fractional form such as 5.0 in the
        // data.
        float damage = (float)(double)item[keyName];
        if (damage < 0) { LogErrorMsg(tableName, keyName, damage + string.Empty); return false; }

        keyName = "damageexperience";
        float damageexperience = (float)(double)item[keyName];
        if (damageexperience < 0) { LogErrorMsg(tableName, keyName, damageexperience + string.Empty); return false; }

        // Float fields are unboxed through double, the type LitJson uses for numbers with a
        // fraction.
        keyName = "size";
        float size = (float)(double)item[keyName];
        if (size < 0) { LogErrorMsg(tableName, keyName, size + string.Empty); return false; }

        keyName = "speed";
        float speed = (float)(double)item[keyName];
        if (speed < 0) { LogErrorMsg(tableName, keyName, speed + string.Empty); return false; }

        return true;
    }


    /// <summary>
    /// generalCfg has no id check. After key it checks FixedSkill, StarNPCLevel, Scenewidth and
    /// Scenehight in that order, stopping at the first failure.
    /// </summary>
    public static bool CheckGeneralConfig(JsonData item)
    {
        const string tableName = "generalCfg";
        string keyName = string.Empty;

        keyName = "key";
        int key = int.Parse((string)item[keyName]);
        if (key < 0) { LogErrorMsg(tableName, keyName, key + string.Empty); return false; }

        // FixedSkill is a '|'-separated list with the same non-empty, no-edge-'|' rule.
        keyName = "FixedSkill";
        string FixedSkill = (string)item[keyName];
        // FixedSkill failures log the row key like the other list checks. The numeric fields below
        // log their own values instead.
        if (string.IsNullOrEmpty(FixedSkill) || FixedSkill.StartsWith("|") || FixedSkill.EndsWith("|")) { LogErrorMsg(tableName, keyName, key + string.Empty); return false; }

        // StarNPCLevel must be at least 1, and Scenehight must be above 0. Scenewidth accepts 0.
        keyName = "StarNPCLevel";
        int StarNPCLevel = (int)item[keyName];
        if (StarNPCLevel <= 0) { LogErrorMsg(tableName, keyName, StarNPCLevel + string.Empty); return false; }

        keyName = "Scenewidth";
        float Scenewidth = (float)(double)item[keyName];
        if (Scenewidth < 0) { LogErrorMsg(tableName, keyName, Scenewidth + string.Empty); return false; }

        keyName = "Scenehight";
        float Scenehight = (float)(double)item[keyName];
        if (Scenehight <= 0) { LogErrorMsg(tableName, keyName, Scenehight + string.Empty); return false; }
        return true;
    }

    /// <summary>
    /// Public and static, so callers other than the Check methods can log in the same layout. The
    /// message joins the table name, a fixed suffix and a space, then the field name, a colon, the
    /// value and fixed trailing text. For example, npc, id and 7 give npc, the suffix, then id:7
    /// and the trailing text.
    /// </summary>
    public static void LogErrorMsg(string tableName, string keyName, string value)
    {
        // The message carries table name, field name and either the row key or the bad value.
        Debug.LogError(tableName + "表 " + keyName + ":" + value + " 无法识别");
    }
}
